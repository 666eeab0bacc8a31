using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Jalsalio.UI.UserControls.Dialogs
{
    /// <summary>
    /// Base class for all other dialog boxes
    /// </summary>
    public abstract class DialogBox : Window
    {
        private const int TimeoutSourceFullyInitializedMs = 100;

        /// <summary>
        /// Infinite show time
        /// </summary>
        public const int ShowTimeInfinite = -1;

        protected Brush BrushBackground { get; set; }
        protected abstract double CalculatedHeight { get; }
        /// <summary>
        /// This hides Window.DialogResult. Setting it only stores a value; it neither ends
        /// ShowDialog nor changes its return value.
        /// </summary>
        public bool? DialogResult { get; set; }
        /// <summary>
        /// Display strings
        /// </summary>
        public DisplayString DisplayString
        {
            get
            {
                // The display strings are resolved from IocProvider on every access, so the
                // service must be registered before any dialog reads it.
                return IocProvider.Instance.GetService<DisplayString>();
            }
        }
        /// <summary>
        /// Value of the dialog box
        /// </summary>
        public virtual object Value { get; protected set; }

        /// <summary>
        /// Message of the dialog box
        /// </summary>
        public string Message { get; set; } = string.Empty;
        /// <summary>
        /// Check box Information
        /// </summary>
        public CheckBoxInfo CheckBoxInformation { get; set; } = new CheckBoxInfo();

        private System.Timers.Timer _closeTimer;

        /// <summary>
        /// Represents check box information
        /// </summary>
        public class CheckBoxInfo
        {
            /// <summary>
            /// Checkbox text display value
            /// </summary>
            public string Text { get; set; }
            /// <summary>
            /// Calue of the checkbox
            /// </summary>
            public bool Value { get; set; }
            /// <summary>
            /// If false, there is no need to display check box
            /// </summary>
            public bool IsShown { get { return Text != null; } }

            /// <summary>
            /// Initializes new instance of checkbox information
            /// </summary>
            /// <param name="value"></param>
            /// <param name="text"></param>
            public CheckBoxInfo(bool value = false, string text = null)
            {
                Value = value;
                Text = text;
            }
        }

        /// <summary>
        /// Initializes fields
        /// </summary>
        private DialogBox()
        {
            // Angle 0 gives a horizontal gradient from transparent to light blue, drawn at half
            // opacity. Derived dialogs paint their message area with it.
            BrushBackground = new LinearGradientBrush(Colors.Transparent, Colors.LightBlue, 0);
            BrushBackground.Opacity = 0.5;

            // The public constructor overwrites this with its caption argument.
            base.Title = "Jalsalio UI";
            // Set owner to simplify the dialog box handling
            try
            {
                // Application.Current is null outside a WPF application; that case also ends in
                // the catch below.
                this.Owner = Application.Current.MainWindow;
            }
            catch
            {
                // reached when the app has no usable main window, which is ok
            }
        }

        /// <summary>
        /// Dialog box constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        /// <param name="topmost"></param>
        /// <param name="checkBoxInfo"></param>
        /// <param name="showTimeMs"></param>
        /// <param name="icon"></param>
        public DialogBox(string message, string caption = "Jalsalio UI", bool topmost = false, CheckBoxInfo checkBoxInfo = null, int showTimeMs = ShowTimeInfinite, ImageSource icon = null) : this()
        {
            this.Message = message;
            // Default title
            this.Title = caption;
            this.Topmost = topmost;
            if (icon != null)
            {
                this.Icon = icon;
            }

            // Passing null keeps the default info, whose null Text leaves the checkbox hidden.
            if (checkBoxInfo != null)
            {
                this.CheckBoxInformation = checkBoxInfo;
            }

            this.SourceInitialized += DialogBox_SourceInitialized;

            // Zero and negative values, including ShowTimeInfinite, create no timer. The show time
            // counts from construction, not from when the window appears.
            if (showTimeMs > 0)
            {
                // AutoReset stays at its default true, so Elapsed repeats every interval until the
                // handler disables it.
                _closeTimer = new System.Timers.Timer();
                _closeTimer.Interval = showTimeMs;
                _closeTimer.Elapsed += _closeTimer_Elapsed;
                _closeTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Shows the check box and its text only when the check box information carries a text.
        /// </summary>
        protected void ShowCheckBoxInformation(System.Windows.Controls.CheckBox checkBox, System.Windows.Controls.TextBlock textBlock)
        {
            checkBox.Visibility = textBlock.Visibility = CheckBoxInformation.IsShown ? Visibility.Visible : Visibility.Collapsed;
            textBlock.Text = CheckBoxInformation.Text;
            checkBox.IsChecked = CheckBoxInformation.Value;
        }

        /// <summary>
        /// Converts messagebox kind to image
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static MessageBoxImage GetMessageBoxImage(ViewMessage.MessageKind kind)
        {
            // Any kind not listed maps to Information.
            switch (kind)
            {
                case ViewMessage.MessageKind.Info:
                    {
                        return MessageBoxImage.Information;
                    }
                case ViewMessage.MessageKind.Warning:
                    {
                        return MessageBoxImage.Warning;
                    }
                case ViewMessage.MessageKind.Error:
                    {
                        return MessageBoxImage.Error;
                    }
                default:
                    {
                        return MessageBoxImage.Information;
                    }
            }
        }

        /// <summary>
        /// Handles the source initialized event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DialogBox_SourceInitialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// MS elapsed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _closeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, while the window may
            // only be closed on its UI thread. This uses the application dispatcher, so the dialog
            // must belong to that thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.Close();
                _closeTimer.Elapsed -= _closeTimer_Elapsed;
                _closeTimer.Enabled = false;
            }));
        }
    }
}
