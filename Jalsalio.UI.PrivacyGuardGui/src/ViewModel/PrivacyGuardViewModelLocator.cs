/*
 * Locator that registers PrivacyGuard services with IocServices: the App's display string, the
 * recent privacy state and the App's main view model. The main view model is taken from the App
 * rather than created here, and it is kept in a property that hides the base one.
 */
using System.Windows;
using Jalsalio.UI.BCWipe.Shared;
using Jalsalio.UI.MVVM.ViewModel;

namespace Jalsalio.UI.PrivacyGuardGui.ViewModel
{
    #region -------------------- class PrivacyGuardViewModelLocator --------------------

    /// <summary>
    /// Provides functionality of definition of bindable view models.
    /// </summary>
    internal class PrivacyGuardViewModelLocator : Locator
        {
            
        #region
	    public new MainViewModel MainViewModel { get; set; }
	    #endregion

            #region -------------------- Construction --------------------
            #endregion
            
            #region -------------------- Methods --------------------
            public override void AddIocServicesDisplayString()
            {
                IocServices.AddPrivacyGuardDisplayString(((App)Application.Current).DisplayString);
            }

            public override void AddIocServicesViewModels(object ignored)
            {
                IocServices.AddPrivacyGuardRecent();
            }

            public override void AddIocServicesMainViewModel(object ignored)
            {
                AddIocServicesPrivacyGuardMainViewModel();
            }

            public void AddIocServicesPrivacyGuardMainViewModel()
            {
                App uiApp = Application.Current as App;

                // The as-cast leaves the property null when the App's main view model is not this
                // MainViewModel type, and that null is what gets registered.
                MainViewModel = uiApp.MainViewModel as MainViewModel;
                IocServices.AddPrivacyGuardMainViewModel(MainViewModel);
            }
            #endregion
        }
    #endregion
}
