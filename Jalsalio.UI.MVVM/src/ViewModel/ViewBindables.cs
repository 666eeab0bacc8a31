/*
 * Observable base for bindable state; subclasses define how to copy state from another instance.
 */
namespace Jalsalio.UI.MVVM.ViewModel
{
    public abstract class ViewBindables : ObservableObjectBase
    {
        #region Public Methods

        public abstract void UpdateFrom(ViewBindables vb);

        #endregion Public Methods
    }
}
