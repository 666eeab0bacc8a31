namespace Jalsalio.UI.UserControls.Dialogs
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    using Jalsalio.UI.MVVM.View;
    using Jalsalio.UI.MVVM.ViewModel;
    using Jalsalio.UI.Resources.Strings;
    using Jalsalio.UI.Utils;
    using Jalsalio.UI.Windows.Diagnostics;
    using Jalsalio.UI.WPF;

    using Clipboard = Jalsalio.UI.WPF.Clipboard;
    using MessageKind = MVVM.ViewModel.ViewMessage.MessageKind;

    /// <summary>
    /// MessageBox is used to display modal messages.
    /// </summary>
    /// <example>
    /// <code>
    /// MessageBox.Show(new ViewMessageInfo()
    /// {
    ///    Message = info,
    ///    Caption = caption,
    ///    Image = MVVM.ViewMessageInfo.MessageKind.Info,
    /// });
    /// </code>
    /// </example>
    public partial class MessageBox : DialogBox
    {
        /// <summary>
        /// Gets the height of the calculated.
        /// </summary>
        /// <value>
        /// The height of the calculated.
        /// </value>
        /// <remarks>
        /// Adding 5 might seem weird, but.. When messagebox is created and the open animation is started
        /// the final size is always a bit smaller than this calculated size (0-5 pixels).
        /// </remarks>
        protected override double CalculatedHeight =>
            GridMessage.ActualHeight + 25 + 25 + 5 + GridButtons.ActualHeight + SystemParameters.WindowCaptionHeight;

        /// <summary>
        /// Prevent instantiating. Use public static method Show() instead.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="image">The image.</param>
        /// <param name="topmost">if set to <c>true</c> [topmost].</param>
        /// <param name="checkBoxInfo">The check box info.</param>
        /// <param name="showCopyButton">if set to <c>true</c> [show copy button].</param>
        /// <param name="showTimeMs">The show time in milliseconds.</param>
        /// <param name="icon">The icon.</param>
        private MessageBox(string message, string caption = "Jalsalio UI", MessageKind image = MessageKind.Info, bool topmost = false, CheckBoxInfo checkBoxInfo = null, bool showCopyButton = false, int showTimeMs = -1, ImageSource icon = null)
            : base(message, caption, topmost, checkBoxInfo, showTimeMs, icon)
        {
            // Both handlers are attached before InitializeComponent, so they are in place before
            // the window can load or take key input.
            KeyUp += MessageBox_KeyUp;
            Loaded += MessageBox_Loaded;
            InitializeComponent();

            // Only the message area takes the base background brush. The button row keeps its own
            // background.
            BorderMessageArea.Background = BrushBackground;

            TextBlockMessage.Text = Message;
            TextBlockClose.Text = DisplayString.Cancel;
            TextBlockCopy.Text = DisplayString.CopyToClipboard;

            ButtonCopy.Visibility = showCopyButton ? Visibility.Visible : Visibility.Collapsed;
            ShowCheckBoxInformation(CheckBox, TextBlockCheckBox);

            // The three icons are stacked in the same column, so exactly one is made visible. Any
            // other kind falls back to the info icon, so there is always an icon.
            switch (image)
            {
                case MessageKind.Info:
                    ImageInfo.Visibility = Visibility.Visible;
                    break;

                case MessageKind.Warning:
                    ImageWarning.Visibility = Visibility.Visible;
                    break;

                case MessageKind.Error:
                    ImageError.Visibility = Visibility.Visible;
                    break;

                default:
                    ImageInfo.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Builds the box from a view message; a close caption given in the actions replaces the
        /// default one.
        /// </summary>
        public MessageBox(ViewMessage viewMessage, DialogActions actions, bool topmost = false, CheckBoxInfo checkBoxInfo = null, bool showCopyButton = false, int showTimeMs = -1)
            : this(viewMessage.Text, viewMessage.Caption, viewMessage.Kind, topmost, checkBoxInfo, showCopyButton, showTimeMs)
        {
            if (actions?.TextClose != null)
            {
                TextBlockClose.Text = actions.TextClose;
            }
        }

        /// <summary>
        /// Public static method to show this messagebox.
        /// This implicitly disables main Window and prevents showing MessageBox multiple times.
        /// </summary>
        /// <param name="viewMessageInfo">The view message information.</param>
        /// <param name="actions">The dialog action buttons.</param>
        /// <param name="topmost">if set to <c>true</c> [topmost].</param>
        /// <param name="checkBoxProperties">The check box properties.</param>
        /// <returns></returns>
        [STAThread]
        public static bool? Show(ViewMessage viewMessageInfo, DialogActions actions = null, bool topmost = false,  CheckBoxInfo checkBoxProperties = null, bool showCopyButton = false, int showTimeMs = -1)
        {
            var messageBox = new MessageBox(viewMessageInfo, actions, topmost, checkBoxProperties, showCopyButton, showTimeMs);
            messageBox.Topmost = topmost;

            bool? result = null;
            // Dispatcher.Invoke is synchronous. The action, including the modal ShowDialog,
            // finishes before Show returns, so result is already set when it is read.
            var action = new Action(() =>
            {
                messageBox.Title = viewMessageInfo.Caption;
                messageBox.ShowActivated = true;
                try
                {
                    // The main window stays disabled only while the dialog is open. The finally
                    // block re-enables it even if ShowDialog throws.
                    Application.Current.MainWindow.IsEnabled = false;
                    messageBox.IsEnabled = true;

                    messageBox.ShowDialog();

                    // Show returns the check box state, not the dialog result. Close never sets
                    // DialogResult, so the check box is the only answer this dialog gives.
                    result = messageBox.CheckBox.IsChecked;
                }
                finally
                {
                    // Failures here are swallowed, for example when there is no main window any
                    // more. An exception thrown from the finally block would otherwise replace one
                    // thrown by ShowDialog.
                    try
                    {
                        Application.Current.MainWindow.IsEnabled = true;
                    }
                    catch
                    {
                        // Do nothing
                    }
                }
            });
            Application.Current.Dispatcher.Invoke(action);

            return result;

        }

        /// <summary>
        /// Handles the Loaded event of the MessageBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void MessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The height depends on ActualHeight of the grids, which is only measured once layout
            // has run. In the constructor these values are still 0.
            Height = CalculatedHeight;

            //messageBox messages are always inside the ScrollViewer. ScrollViewers need a fixed Height.
            //If the messageBox message is smaller than max size. Center messageBox message.
            if (ScrollViewerMessage.ActualHeight <= 48)
            {
                // A viewer no taller than 48 holds a short message, so it is centred. Taller
                // messages keep the fixed height and get a scrollbar only when needed.
                BorderMessage.VerticalAlignment = VerticalAlignment.Center;
            }
            else
            {
                //Show the scrollbar when needed.
                ScrollViewerMessage.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }

            // Focus goes to the close button, so keyboard activation closes the dialog by default.
            ButtonClose.Focus();
        }

        /// <summary>
        /// Key Up event handler for messageBox close buttons.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void MessageBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
            else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Modifiers must be exactly Control, so Ctrl+Shift+C does not copy. Both Ctrl+C
                // and Ctrl+Insert copy the message text.
                if (e.Key == Key.C || e.Key == Key.Insert)
                {
                    // A COMException from the clipboard is reported in the stock WPF message box,
                    // not in this dialog type.
                    DebugLogger.Instance.Try<COMException>(
                                                           () => Clipboard.Copy(TextBlockMessage.Text),
                                                           cex =>
                                                           {
                                                               System.Windows.MessageBox.Show($"Error copying message to clipboard:{Environment.NewLine}{Environment.NewLine}{cex}");

                                                               return true;
                                                           });
                }
            }

            // Every key-up is marked handled, not only Escape and the copy shortcuts.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Render event of the DialogBox control.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Handles the Click event of the CheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the Click event of the ButtonClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes without assigning DialogResult. Show's return value comes from the check box
            // only.
            Close();
        }

        /// <summary>
        /// Handles the Click event of the ButtonCopy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonCopy_Click(object sender, RoutedEventArgs e)
        {
            DebugLogger.Instance.Try<COMException>(
            () =>
            {
                // Copies the displayed text, which is the Message assigned in the constructor.
                Clipboard.Copy(TextBlockMessage.Text);
            },
            cex =>
            {
                System.Windows.MessageBox.Show($"Failed copying to clipboard:\n{cex}");
                return true;
            });
        }
    }
}
