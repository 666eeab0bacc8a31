/*
 * Declares a control contract with a view model getter and two parameterless binding methods, all
 * marked for use only inside the implementing class.
 */
namespace Jalsalio.UI.UserControls.Interfaces
{
    using System;
    using GalaSoft.MvvmLight;

    public interface ICustomBindable
    {
        /// <summary>
        /// Obsolete gives callers a compiler warning but does not stop the call.
        /// </summary>
        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        ViewModelBase ViewModelBase { get; }

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        void DataBind();

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        void DataBindToSource();
    }
}
