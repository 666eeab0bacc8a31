using System;
using System.Runtime.CompilerServices;

namespace Jalsalio.UI.MVVM.ViewModel
{
    /// <summary>
    /// Class <c>ViewModelBase</c> is the base class for view models that control which events will be raised.
    /// </summary>
    public abstract class ViewModelBase : ObservableObjectBase
    {
        #region Public Events

        /// <summary>
        /// CallerMemberName fills the name from the calling property. oldValue, newValue and
        /// broadcast are ignored, and only the name is forwarded.
        /// </summary>
        public virtual void RaisePropertyChanged<T>([CallerMemberName] string propertyName = null, T oldValue = default(T), T newValue = default(T), bool broadcast = false)
        {
            // An explicit empty or null name throws here, unlike the base overload, which accepts
            // null as "all properties".
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("This method cannot be called with an empty string", "propertyName");
            }

            base.RaisePropertyChanged(propertyName);
        }
        #endregion Public Events

        #region Public Constructors
        public ViewModelBase() 
        {

        }
        #endregion Public Constructors

    }
}
