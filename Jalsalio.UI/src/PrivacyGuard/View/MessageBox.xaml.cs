/*
 * Wraps the shared UserControls.MessageBox so that every message shows the application's caption
 * and icon. The caption is read once from the container when the class is first used. The short
 * Show overload adds that caption, and the longer one runs the base dialog synchronously on the
 * application dispatcher. It returns the dialog's nullable result, or null when there is no
 * application, the app is shutting down, or the dialog fails.
 */
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.PrivacyGuard.ViewModel;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.Windows;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Jalsalio.UI.PrivacyGuard.View
{
    /// <summary>
    ///  Message box showing the application's caption and icon.
    /// </summary>
    public class MessageBox : Jalsalio.UI.UserControls.MessageBox
    {
        private const string _iconPath = "pack://application:,,,/PrivacyGuard;component/View/Images/PrivacyGuardSmall.png";
        /// <summary>
        /// A static initializer runs on first use of the class, so a container failure here becomes
        /// a TypeInitializationException at the first Show call.
        /// </summary>
        private static readonly string _caption = SimpleIoc.Default.GetInstance<DisplayString>().PrivacyGuard;

        public static new bool? Show(string messageBoxText, MessageBoxImage icon = MessageBoxImage.Asterisk, bool isCheckBoxVisible = false, string checkBoxText = "", bool? isChecked = null, string technicalText = null)
        {
            DisplayStringStatic = SimpleIoc.Default.GetInstance<DisplayString>();
            return Show(messageBoxText, _caption, icon, isCheckBoxVisible, checkBoxText, isChecked, technicalText);
        }

        /// <summary>
        /// Use to display a message from anywhere in the application; e.g. if custom event is raised in ViewModel.
        /// </summary>
        /// <param name="messageBoxText"></param>
        /// <param name="caption"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        public static new bool? Show(string messageBoxText, string caption, MessageBoxImage icon = MessageBoxImage.Asterisk, bool isCheckBoxVisible = false, string checkBoxText = "", bool? isChecked = null, string technicalInfo = null)
        {
            Dispatcher.CurrentDispatcher.CheckAccess();
            // Stays null unless the base dialog actually returns, for example when
            // Application.Current is null and nothing is invoked.
            bool? result = null;

            try
            {
                // Invoke blocks until the delegate finishes, so result is assigned before it is
                // returned below.
                Application.Current?.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    // Icon and DisplayStringStatic are static on the base class, so they are set
                    // again before every display.
                    Icon = new BitmapImage(new Uri(_iconPath));
                    try
                    {
                        DisplayStringStatic = SimpleIoc.Default.GetInstance<DisplayString>();
                        result = Jalsalio.UI.UserControls.MessageBox.Show(messageBoxText, caption, icon, isCheckBoxVisible, checkBoxText, isChecked, technicalInfo);
                    }
                    catch (InvalidOperationException ex)
                    {
                        //Don't care, application is shutting down.
                    }
                    catch (Exception e)
                    {
                        // Any other failure while showing is logged and ends the application.
                        Logger.Instance.Log(e, false);
                        Application.Current.Shutdown();
                    }
                }));
            }
            catch (InvalidOperationException ex)
            {
                //Don't care, application is shutting down.
            }
            return result;
        }

        public MessageBox() : base()
        {
        }
    }
}
