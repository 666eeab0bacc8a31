/*
 * Turns a button into a busy indicator. Setting IsBusy to true disables the button, starts the
 * "Storyboard" resource and shows ImageBusy. Setting it false re-enables the button and hides the
 * image again. The change callback sends every IsBusy change to SetBusy. Each busy start also
 * schedules a 30-second timeout that clears the busy look if the button is still disabled and no
 * later start has happened.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Interaction logic for BusiableButton.xaml
    /// </summary>
    public partial class BusiableButton : Button
    {
        /// <summary>
        /// A change callback applies the busy look, so it follows both the IsBusy property and
        /// bindings that write the dependency property directly.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
        DependencyProperty.Register("IsBusy", typeof(Boolean), typeof(BusiableButton), new FrameworkPropertyMetadata(false, OnIsBusyChanged));

        /// <summary>
        /// Counts busy starts. Each pending timeout remembers the count it started with, so only
        /// the timeout of the latest start can end the busy look.
        /// </summary>
        private int busyGeneration;

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BusiableButton)d).SetBusy((bool)e.NewValue);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(BusiableButton), new UIPropertyMetadata(null));

        public bool IsBusy
        {
            get
            {
                return (bool)GetValue(IsBusyProperty);
            }
            set
            {
                // The change callback applies the busy look when the value is stored.
                SetValue(IsBusyProperty, value);
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public BusiableButton()
        {
            InitializeComponent();
            TargetUpdated += new EventHandler<DataTransferEventArgs>(BusiableButton_TargetUpdated);
        }

        void BusiableButton_TargetUpdated(object sender, DataTransferEventArgs e)
        {
        }

        private void SetBusy(bool busy)
        {
            if (busy)
            {
                IsEnabled = false;
                ((System.Windows.Media.Animation.Storyboard)this.Resources["Storyboard"]).Begin();
                ImageBusy.Visibility = Visibility.Visible;
                // Example: busy at 0 s takes generation 1, then it is cleared and set busy again
                // at 10 s, taking generation 2. The first timeout fires at 30 s, sees 1 ≠ 2 and
                // does nothing; only the second one clears the look, at 40 s.
                int generation = ++busyGeneration;
                
                Task t = new Task(new Action(() =>
                {
                    // The wait runs on a pool thread so the UI thread stays free, which is why the
                    // control is only touched again through the dispatcher.
                    System.Threading.Thread.Sleep(30000);

                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Skips the reset when the button has already been re-enabled, for example
                        // by an explicit clear within the 30 seconds.
                        if (generation == busyGeneration && IsEnabled == false)
                        {
                            SetBusy(false);
                        }
                    }));
                }));
                t.Start();
            }
            else
            {
                IsEnabled = true;

                // Stopping the animation and hiding the image are queued on the dispatcher, so
                // they run after the current work instead of inside it, while the button is
                // re-enabled at once.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                () =>
                {
                    ((System.Windows.Media.Animation.Storyboard)this.Resources["Storyboard"]).Stop();
                    ImageBusy.Visibility = Visibility.Collapsed;
                                                
                }));
            }
        }
    }
}
