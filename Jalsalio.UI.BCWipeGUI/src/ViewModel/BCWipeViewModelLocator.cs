/*
 * Registers the GUI's display strings, main view-model and page view-models in the SimpleIoc
 * default container, and exposes the main view-model through the common service locator. The
 * constructor does all registration, but only outside design mode. It registers in a fixed order:
 * display strings, then the main view-model and its helpers, then the page view-models. If
 * resolving the main view-model fails, the error is shown and the application shuts down.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using GalaSoft.MvvmLight.Ioc;

using CommServiceLocator = CommonServiceLocator.ServiceLocator;
using Jalsalio.UI.BCWipeGUI.View;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Windows;

namespace Jalsalio.UI.BCWipeGUI.ViewModel {
    public class BCWipeViewModelLocator : Locator
    {
        /// <summary>
        /// Display texts for GUI. It should follow the culture
        /// </summary>
        public DisplayString DisplayString;

        public BCWipeViewModelLocator()
        {
            if (!GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                // CommonServiceLocator lookups (MainViewModel below, the volume diagram converter)
                // resolve from SimpleIoc.
                CommServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
                AddIocServicesDisplayString();
                // The override never reads its argument, so null is passed.
                AddIocServicesMainViewModel(null);
                AddIocServicesViewModels(null);
            }
        }

        public override void AddIocServicesDisplayString()
        {
                DisplayString = new DisplayString();
                // One field instance serves both registered types, so lookups by either type get
                // the same object.
                SimpleIoc.Default.Register<Resources.DisplayString>(() => { return DisplayString; });
                SimpleIoc.Default.Register<DisplayString>(() => { return DisplayString; });
        }

        public override void AddIocServicesMainViewModel(object ignored)
        {
                SimpleIoc.Default.Register<EnabilityFlags>();
                SimpleIoc.Default.Register<Recent>();
                // SimpleIoc builds each registered type on its first request and returns that same
                // instance afterwards.
                SimpleIoc.Default.Register<MainViewModel>();
        }

        public override void AddIocServicesViewModels(object ignored)
        {
                SimpleIoc.Default.Register<TransparentWipingViewModel>();
                SimpleIoc.Default.Register<SwapFileEncryptionViewModel>();
                SimpleIoc.Default.Register<AppSettingsViewModel>();
        }

        public MainViewModel MainViewModel
        {
            get
            {
                try
                {
                    return CommServiceLocator.Current.GetInstance<MainViewModel>();
                }
                catch (Exception ex)
                {
                    View.MessageBox.Show("Unhandled exception was thrown:\n\n" + ex.ToString(), System.Windows.MessageBoxImage.Hand, false);
                    // Shutdown is queued on the dispatcher, so the getter can still return
                    // normally first.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        Application.Current.Shutdown();
                    }));
                }
                // Reached only after a failure, so bindings receive null.
                return null;
            }
        }

    }
}
