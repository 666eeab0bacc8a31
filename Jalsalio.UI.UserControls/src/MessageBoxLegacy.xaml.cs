using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.Resources.Localization;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    [Obsolete("Old version, use modern Jalsalio.UI.UserControls.Dialogs.MessageBox")]
    public partial class MessageBox : Window
    {
        /// <summary>
        /// Non-positive showTimeMs means no auto-close timer. With 3000, the window closes about
        /// three seconds after construction, which counts from before ShowDialog is called.
        /// </summary>
        protected MessageBox(bool isCheckBoxVisible = false, string checkBoxText = "",
                bool? isChecked = null, string techicalText = null, int showTimeMs = -1)
        {
            if (showTimeMs > 0)
            {
                _closeTimer = new Timer(showTimeMs);
                _closeTimer.Elapsed += _closeTimer_Elapsed;
                _closeTimer.Enabled = true;
            }
            // Resolve DisplayString from the container and fall back to DisplayStringStatic. The
            // original exception is rethrown only when no static fallback exists.
            try
            {
                DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            }
            catch
            {
                if (DisplayStringStatic == null)
                {
                    throw;
                }
                DisplayString = DisplayStringStatic;
            }
            ContentRendered += MessageBox_ContentRendered;
            InitializeComponent();

            if (BackgroundBrush != null)
            {
                GridMain.Background = BackgroundBrush;
            }

            // Hidden, not Collapsed, keeps the checkbox's space in the dock panel, so the button
            // layout does not shift when it is absent.
            CheckBox.Visibility = isCheckBoxVisible ? Visibility.Visible : Visibility.Hidden;
            CheckBoxTextBlock.Text = checkBoxText;
            CheckBox.IsChecked = isChecked;
            // A null technical text means no details panel. An empty string still counts as
            // technical and shows an empty bordered panel.
            IsTechnical = techicalText != null;
            if (IsTechnical)
            {
                TextBlockTechnicalMessage.Text = techicalText;
            }

            BorderTechnical.Visibility = IsTechnical ? Visibility.Visible : Visibility.Collapsed;
            ButtonOk.Focus();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so Close must be marshalled to the
        /// UI dispatcher. Unhooking and disabling inside the same callback stops a second close
        /// from queuing.
        /// </summary>
        private void _closeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                Close();
                _closeTimer.Elapsed -= _closeTimer_Elapsed;
                _closeTimer.Enabled = false;
            }));
        }

        /// <summary>
        /// Set window position after element render
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageBox_ContentRendered(object sender, EventArgs e)
        {
            if (IsTechnical == false)
            {
                // Height bands of the rendered message pick the layout. Under 16 pixels (one line)
                // only nudges the panel down. Under 30 fits the window to the grid plus 20. At 600
                // or more the window is capped at 612, with the message scrolling in 455.
                if (TextBlockMessage.RenderSize.Height < 16)
                {
                    StackPanel.Margin = new Thickness(StackPanel.Margin.Left, StackPanel.Margin.Top + 5, StackPanel.Margin.Right, StackPanel.Margin.Bottom);
                }
                else if (TextBlockMessage.RenderSize.Height < 30)
                {
                    StackPanel.Margin = new Thickness(0, 5, 20, 2);
                    Height = GridMain.RenderSize.Height + 20;
                }
                else if (TextBlockMessage.RenderSize.Height >= 600)
                {
                    Height = 600 + 12;
                    ScrollViewerMessage.Height = 455;
                }
                else
                {
                    ScrollViewerMessage.Margin = new Thickness(20, 20, 20, 20);
                    Height = GridMain.RenderSize.Height + 27;
                }
            }
            else
            {
                BorderTechnical.Visibility = Visibility.Visible;

                // With technical details, a panel of 600 or more caps the window at 600. The panel
                // gets 510 and the technical scroller 420 (600 - 90 - 90), so the message text and
                // buttons stay in view.
                if (StackPanel.RenderSize.Height >= 600)
                {
                    Height = 600;
                    StackPanel.Height = 600 - 90;
                    ScrollViewerTechnicalMessage.Height = 600 - 90 - 90;
                }
                else
                {
                    Height = GridMain.RenderSize.Height + 34;
                }
            }
        }

        /// <summary>
        /// Ok Button Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Copy Button Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonCopy_Click(object sender, RoutedEventArgs e)
        {
            // The Copy button includes the technical text under a fixed English header, while
            // Ctrl+C and Ctrl+Insert copy only the main message.
            CopyToClipboard(TextBlockMessage.Text + (IsTechnical ? "\nTechnical information:\n" + TextBlockTechnicalMessage.Text : string.Empty));
        }

        /// <summary>
        /// Keyboard KeyUp event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowMessageBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Both Escape and the copy keys are handled on KeyUp, so holding a key down does not
            // repeat the action.
            if (e.Key == Key.Escape)
            {
                Close();
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.C || e.Key == Key.Insert)
                {
                    CopyToClipboard(TextBlockMessage.Text);
                }
            }
        }

        /// <summary>
        /// Copy all text to clipboard
        /// </summary>
        /// <param name="text"></param>
        private void CopyToClipboard(string text)
        {
            Clipboard.SetText(text);
        }

        /// <summary>
        /// Display Closes after ShowTime automatically
        /// </summary>
        private Timer _closeTimer;

        #region Properties
        /// <summary>
        /// Message Window Icon
        /// </summary>
        public Image MessageIcon { get; set; }

        /// <summary>
        /// IsChecked
        /// </summary>
        public bool? IsChecked { get; set; }

        /// <summary>
        /// DisplayString is vutual class that has string variables defined. We can switch Displaystrings class to display a different language.
        /// </summary>
        public DisplayString DisplayString { get; set; } = new DisplayString();

        /// <summary>
        /// Displayed MessageBox String
        /// </summary>
        public string MessageBoxText { get; set; } = string.Empty;

        /// <summary>
        /// Part of Displayed MessageBox String, what avoids window to render before
        /// </summary>
        public string MessageBoxTextDisplay { get; set; } = string.Empty;

        /// <summary>
        /// CheckBox Text
        /// </summary>
        public string CheckBoxText { get; set; } = string.Empty;

        public bool IsCheckBoxVisible { get; set; }

        /// <summary>
        /// Starts true but the constructor always overwrites it from technicalText.
        /// </summary>
        public bool IsTechnical { get; set; } = true;
        #endregion

        #region Static property
        /// <summary>
        /// Default caption 
        /// </summary>
        public static string DefaultCaption
        {
            get { return DisplayStringStatic.JalsalioSoftware; }
        }

        /// <summary>
        /// Folder path
        /// </summary>
        protected static string IconsFolderPath { get; set; } = @"pack://application:,,,/Jalsalio.UI.UserControls;component/Images/";

        /// <summary>
        /// Application icon
        /// </summary>
        public static ImageSource Icon { get; protected set; } = null;

        protected static System.Windows.Media.Brush BackgroundBrush { get; set; } = null;

        /// <summary>
        /// DisplayString part that can be set in static way to present
        /// </summary>
        public static DisplayString DisplayStringStatic = new DisplayString();
        #endregion

        #region Methods
        /// <summary>
        /// Shows new MessageBox
        /// </summary>
        /// <param name="messageBoxText">Messagebox Text</param>
        /// <param name="caption">Caption</param>
        /// <param name="icon">MessageBoxImage</param>
        /// <param name="isCheckBoxVisible">Show CheckBox</param>
        /// <param name="checkBoxText">CheckBox Text</param>
        /// <param name="isChecked">IsChecked value</param>
        /// <param name="technicalText">Optional technical detailed text with raw message</param>
        /// <param name="showTimeMs"></param>
        /// <param name="topmost"></param>
        /// <returns>CheckBox.IsChecked value</returns>
        [STAThreadAttribute]
        [Obsolete("Old version, use modern Jalsalio.UI.UserControls.Dialogs.MessageBox")]
        public static bool? Show(string messageBoxText, string caption = null, MessageBoxImage icon = MessageBoxImage.Information, bool isCheckBoxVisible = false, string checkBoxText = "", bool? isChecked = null, string technicalText = null, int showTimeMs = -1, bool topmost = false)
        {
            bool? ret = null;

            // Everything that touches the window, its construction included, runs through the
            // application dispatcher, and Invoke blocks until the dialog closes, so ret is set
            // before it is returned.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // isChecked is not passed here; it is applied below, after construction.
                MessageBox messageBox = new MessageBox(isCheckBoxVisible, checkBoxText, techicalText: technicalText, showTimeMs: showTimeMs)
                {
                    Topmost = topmost
                };
                var pathPng = @"pack://application:,,,/Jalsalio.UI.UserControls;component/Images/";
                ((Window)messageBox).Icon = Icon ?? new BitmapImage(new Uri(pathPng + "Jalsalio.png"));
                messageBox.Title = caption;
                messageBox.MessageBoxText = messageBoxText;
                messageBox.MessageBoxTextDisplay = messageBox.MessageBoxText;
                messageBox.TextBlockMessage.Text = messageBox.MessageBoxTextDisplay;
                messageBox.MessageIcon = icon == MessageBoxImage.Error
                                            ? new Image { Source = new BitmapImage(new Uri(IconsFolderPath + "Error.png")) }
                                            : icon == MessageBoxImage.Warning
                                                ? new Image { Source = new BitmapImage(new Uri(IconsFolderPath + "Warning.png")) }
                                                : new Image { Source = new BitmapImage(new Uri(IconsFolderPath + "Info.png")) };
                // This overrides the topmost argument set in the initializer, so the box always
                // shows on top.
                messageBox.Topmost = true;
                messageBox.ShowActivated = true;
                messageBox.CheckBox.IsChecked = isChecked;
                try
                {
                    // Disabling the main window keeps it inert while the box is up. The finally
                    // block re-enables it even if ShowDialog throws, and swallows a failure there
                    // because the main window may already be gone.
                    Application.Current.MainWindow.IsEnabled = false;
                    messageBox.IsEnabled = true;
                    messageBox.ShowDialog();
                    // The result is the final checkbox state, not which button closed the window.
                    // It is null when the checkbox was never given a value.
                    ret = messageBox.CheckBox.IsChecked;
                }
                finally
                {
                    try
                    {
                        Application.Current.MainWindow.IsEnabled = true;
                    }
                    catch
                    {

                    }
                }
            }));
            return ret;
        }

        /// <summary>
        /// Shows MessageBox with default title
        /// </summary>
        /// <param name="messageBoxText"></param>
        /// <param name="icon"></param>
        /// <param name="isCheckBoxVisible"></param>
        /// <param name="checkBoxText"></param>
        /// <param name="isChecked"></param>
        /// <param name="technicalText"></param>
        /// <returns></returns>
        [Obsolete("Old version, use modern Jalsalio.UI.UserControls.Dialogs.MessageBox")]
        public static bool? Show(string messageBoxText, MessageBoxImage icon = MessageBoxImage.Information, bool isCheckBoxVisible = false, string checkBoxText = "", bool? isChecked = null, string technicalText = null)
        {
            // This overload always uses DefaultCaption and never auto-closes or forces topmost;
            // DefaultCaption reads DisplayStringStatic, which must not be null.
            return Show(messageBoxText: messageBoxText, caption: DefaultCaption, icon: icon, isCheckBoxVisible: isCheckBoxVisible, checkBoxText: checkBoxText, isChecked: isChecked, technicalText: technicalText);
        }

        /// <summary>
        /// Shows MessageBox using ShowDialog
        /// </summary>
        /// <returns></returns>
        public new bool? ShowDialog()
        {
            //we can set proper image for MessageIcon out of ShowDialog function only 
            ImageMessageIcon.Source = MessageIcon.Source;
            // ShowDialog throws InvalidOperationException when the window is already closed, for
            // example by the timer. That case is reported as null instead of propagating.
            try
            {
                return ((Window)this).ShowDialog();
            }
            catch (System.InvalidOperationException)
            {
                return null;
            }
        }
        #endregion
        #region Events

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            IsChecked = CheckBox.IsChecked;
        }
        #endregion
    }
}
