/*
 * Main-window view contract that adds to IView the main view model, a localization refresh and
 * three dialog forms. Each dialog takes a ViewMessage and optional DialogActions. The question
 * form returns a nullable bool, and the input form returns a string from an optional initial
 * value.
 */
using Jalsalio.UI.MVVM.ViewModel;

namespace Jalsalio.UI.MVVM.View
{
    public interface IMainView : IView
    {
        #region Public Properties

        #region view_model_main
        MainViewModelBase MainViewModel { get; }
        #endregion view_model_main

        #endregion Public Properties

        #region Public Methods

        void ApplyCurrentLocalization();

        void ShowSimpleMessage(ViewMessage message, DialogActions actions = null);

        bool? ShowSimpleQuestion(ViewMessage message, DialogActions actions = null);

        string ShowSimpleInput(ViewMessage message, DialogActions actions = null, string initialValue = null);
        #endregion Public Methods

    }
}
