/*
 * Contract for views that bind to a ViewModelBase themselves. Every member is marked Obsolete, so
 * any outside call raises a compiler warning.
 */
using Jalsalio.UI.MVVM.ViewModel;
using System;

namespace Jalsalio.UI.MVVM.View
{
    public interface ICustomBindable
    {
        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        ViewModelBase ViewModelBase { get; }

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        void DataBind();

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        void DataBindToSource();
    }
}
