/*
 * Wraps one untyped parameter, passed by MainViewModelBase.RaiseViewChanging to the
 * IView.ViewModel_ViewChanging handlers.
 */
namespace Jalsalio.UI.MVVM.ViewModel
{
    public class ViewChangeEventArgs
    {
        #region Public Properties

        public object Param { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public ViewChangeEventArgs(object param)
        {
            Param = param;
        }

        #endregion Public Constructors
    }
}
