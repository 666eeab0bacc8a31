/*
 * Edits and saves the transparent wiping settings held by the MainViewModel in the window's
 * DataContext. The on/off switch pushes its state into TransparentWipingViewModel at once and
 * shows or hides a warning. OK or Return commits through Save, while Escape or Cancel just close.
 * Closing by any route calls TerminateStatusLog.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipeGUI.View
{
    public partial class WindowTransparentWipingProperties : Window
    {
        #region Properties

        /// <summary>
        /// Reads DataContext as MainViewModel under the program's UI culture and restores the
        /// caller's culture afterwards; it is null when DataContext is unset or holds another type,
        /// and a logged exception also yields null.
        /// </summary>
        private MainViewModel ViewModel
        {
            get
            {
                var cultureInfo = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    CommonUtils.SetCurrentThreadUICulture();
                    return DataContext as MainViewModel;
                }
                catch (Exception ex)
                {
                    Logger.Instance.Log(ex);
                }
                finally
                {
                    CommonUtils.SetCurrentThreadUICulture(cultureInfo);
                }

                return null;
            }
        }

        #endregion

        public WindowTransparentWipingProperties()
        {
            InitializeComponent();
            // Subscribed here so every way of closing, including Escape and the buttons, reaches
            // Window_Closed.
            Closed += Window_Closed;
        }

        #region Private Methods

        private void Save() {
            // The exception lists decide the wipe level the save sends.
            TransparentWiping.DataBindToSource();
            // Runs after DataBindToSource, so the save sees whatever that call pushed from the
            // TransparentWiping control.
            ViewModel.SaveTransparentWiping();
        }

        #endregion

        #region Event Handling

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e) {
            ViewModel.TerminateStatusLog();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                Close();
            } else if(e.Key == Key.Return) {
                Save();
                Thread.Sleep(1000);
                Close();
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e) {
            Save();
            Thread.Sleep(1000);
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void ToggleSwitchFlyoutTransparentWiping_Click(object sender, RoutedEventArgs e) {

            // The switch's current IsOn is copied, not flipped, so
            // ButtonTransparentWipingText_Click, which forwards here, applies the switch's present
            // state.
            ViewModel.TransparentWipingViewModel.IsTurnedOn = ToggleSwitchFlyoutTransparentWiping.IsOn;

            // Three notifications are raised so bindings to IsTurnedOn, IsPaused and
            // IsRestartWarningShown all re-read after the change.
            ViewModel.TransparentWipingViewModel.RaisePropertyChanged(nameof(ViewModel.TransparentWipingViewModel.IsTurnedOn));
            ViewModel.TransparentWipingViewModel.RaisePropertyChanged(nameof(ViewModel.TransparentWipingViewModel.IsPaused));
            ViewModel.TransparentWipingViewModel.RaisePropertyChanged(nameof(ViewModel.TransparentWipingViewModel.IsRestartWarningShown));

            if (ViewModel.TransparentWipingViewModel.IsTurnedOn)
            {
                TransparentWiping.ShowWarning();
            }
            else
            {
                TransparentWiping.HideWarning();
            }
        }

        private void ButtonTransparentWipingText_Click(object sender, RoutedEventArgs e) {
            ToggleSwitchFlyoutTransparentWiping_Click(sender, e);
        }
        #endregion
    }
}
