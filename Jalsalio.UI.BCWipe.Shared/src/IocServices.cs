/*
 * Registers shared services in the MvvmLight SimpleIoc default container so other code can resolve
 * them by type. Display strings and main view models arrive ready-made and are registered through
 * factories that return that same object, so each type registered for it resolves to one shared
 * instance.
 */
using GalaSoft.MvvmLight.Ioc;

namespace Jalsalio.UI.BCWipe.Shared
{
    public static class IocServices
    {
        public static void AddBCWipeDisplayString(Shared.BCWipe.ViewModel.DisplayStringBCWipe8 displayString)
        {
            SimpleIoc.Default.Register(() => displayString);
            // The one instance is exposed under its own type and both base display-string types,
            // so a request for any of them gets this object.
            SimpleIoc.Default.Register<DisplayString>(() => displayString);
            SimpleIoc.Default.Register<Jalsalio.UI.Resources.Strings.DisplayString>(() => displayString);
        }

        public static void AddPrivacyGuardDisplayString(Shared.PrivacyGuard.ViewModel.DisplayStringPrivacyGuard2 displayString)
        {
            SimpleIoc.Default.Register(() => displayString);
            // Registering it under the BCWipe display-string type means BCWipe code resolving that
            // type receives the PrivacyGuard strings.
            SimpleIoc.Default.Register<Shared.BCWipe.ViewModel.DisplayStringBCWipe8>(() => displayString);
            SimpleIoc.Default.Register<DisplayString>(() => displayString);
            SimpleIoc.Default.Register<Jalsalio.UI.Resources.Strings.DisplayString>(() => displayString);
        }

        public static void AddBCWipeMainViewModel(Shared.BCWipe.ViewModel.BCWipeMainViewModel mainViewModel)
        {
            SimpleIoc.Default.Register(() => mainViewModel);
        }

        public static void AddBCWipeMainViewModel<T>(T mainViewModel) where T: Shared.BCWipe.ViewModel.BCWipeMainViewModel
        {
            SimpleIoc.Default.Register(() => mainViewModel);
            // The cast registration lets consumers asking for the base type find the derived
            // instance, which the T registration alone would not serve.
            SimpleIoc.Default.Register(() => (Shared.BCWipe.ViewModel.BCWipeMainViewModel)mainViewModel);
        }
        public static void AddPrivacyGuardMainViewModel(Shared.PrivacyGuard.ViewModel.PrivacyGuardMainViewModel mainViewModel)
        {
            SimpleIoc.Default.Register(() => mainViewModel);
        }
        
        public static void AddBCWipeRecent()
        {
            // With no factory given, the container constructs the instance itself when it is first
            // resolved.
            SimpleIoc.Default.Register<Shared.BCWipe.ViewModel.Recent>();
        }

        public static void AddPrivacyGuardRecent()
        {
            SimpleIoc.Default.Register<Shared.PrivacyGuard.ViewModel.Recent>();
        }
        public static void AddBCWipeViewModels()
        {
            SimpleIoc.Default.Register<BCWipe.ViewModel.TransparentWipingViewModel>();
            SimpleIoc.Default.Register<BCWipe.ViewModel.SwapFileEncryptionViewModel>();
            SimpleIoc.Default.Register<BCWipe.ViewModel.AppSettingsViewModel>();
            SimpleIoc.Default.Register<BCWipe.ViewModel.SsdManagerViewModel>();
        }
    }
}
