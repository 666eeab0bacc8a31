/*
 * View contract exposing its main view, visuals and view model, plus two handlers whose signatures
 * match MainViewModelBase's ViewActionNeeded and ViewChanging delegates.
 */
using Jalsalio.UI.MVVM.ViewModel;

namespace Jalsalio.UI.MVVM.View
{
    public interface IView
    {
        #region Public Properties

        IMainView MainView { get; }

        ViewVisuals Visuals { get; }

        IViewModel IViewModel { get; }

        #endregion Public Properties

        #region Public Events

        void ViewModel_ViewActionNeeded(ViewActionEventArgs args);

        void ViewModel_ViewChanging(ViewChangeEventArgs args);

        #endregion Public Events
    }
}
