/*
 * Registers shared services with the MvvmLight SimpleIoc container and exposes the main view model
 * resolved through the common service locator. One DisplayStringPrivacyGuard2 instance is
 * registered under four display-string types. The main view model is registered under its own type
 * and under two base types, all resolving to the same instance, and then PostIocRegister runs. If
 * resolving fails, the error is logged and shown, and the app is asked to exit.
 */
using System;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.WPF.Application;
using System.Windows;
using System.Windows.Threading;

namespace Jalsalio.UI.PrivacyGuard2.ViewModel
{
    public class PrivacyGuardViewModelLocator : Locator
    {
        /// <summary>
        /// Set in the constructor before any other registration, so types that take a display
        /// string can resolve it.
        /// </summary>
        public DisplayStringPrivacyGuard2 DisplayString;

        public PrivacyGuardViewModelLocator()
        {
            if (GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
                return;

            // Display strings need to be instantiated first
            DisplayString = new Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel.DisplayStringPrivacyGuard2();
            // Each factory returns the same field, so all four display-string types share one
            // object.
            SimpleIoc.Default.Register(() => DisplayString);
            SimpleIoc.Default.Register<Jalsalio.UI.BCWipe.Shared.DisplayString>(() => DisplayString);
            SimpleIoc.Default.Register<DisplayStringBCWipe8>(() => DisplayString);
            SimpleIoc.Default.Register<Jalsalio.UI.Resources.Strings.DisplayString>(() => DisplayString);

            SimpleIoc.Default.Register<Recent>();
            SimpleIoc.Default.Register<MainViewModel>();
            // These registrations call the MainViewModel property, so the base types resolve to
            // the container's MainViewModel instance.
            SimpleIoc.Default.Register<PrivacyGuardMainViewModel>(() => MainViewModel);
            SimpleIoc.Default.Register<BaseMainViewModel>(() => MainViewModel);

            // After all IOC services have been registered
            MainViewModel.PostIocRegister();
        }

        public MainViewModel MainViewModel
        {
            get
            {
                try
                {
                    return ServiceLocator.Current.GetInstance<MainViewModel>();
                }
                catch (System.Exception ex)
                {
                    DebugLogger.Instance.Log(ex, true);
                    MessageBox.Show(
                        "Unhandled exception was thrown:\n\n" + ex.ToString(),
                        "BCWipe Privacy Guard",
                        MessageBoxButton.OK, MessageBoxImage.Error);

                // The exit is queued with BeginInvoke after the message box closes, and the
                // property returns null in the meantime.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        (System.Windows.Application.Current as UIApp).ExitApp();
                    }));
                }

                return null;
            }
        }
    }
}
