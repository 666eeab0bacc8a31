namespace Jalsalio.UI.UserControls.Dialogs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Jalsalio.UI.MVVM.View;
    using Jalsalio.UI.Resources.Strings;

    using ViewModel;

    /// <summary>
    /// QuestionBox is used to display Confirm/Reject/Close messages.
    /// </summary>
    /// <example>
    /// <code>
    /// bool? status = QuestionBox.Show(new ViewMessageInfo()
    /// {
    ///    Message = info,
    ///    Caption = caption,
    /// });
    /// </code>
    /// </example>
    public partial class QuestionBox : DialogBox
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
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public override object Value
        {
            get
            {
                // true means Yes, false means No, and null means Cancel or Escape.
                return DialogResult;
            }
        }

        /// <summary>
        /// Gets the Nullable bool value.
        /// </summary>
        /// <value>
        /// The Nullable bool value.
        /// </value>
        public bool? ValueBool
        {
            get
            {
                // Same value as Value, typed as bool? so callers need no cast.
                return DialogResult;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionBox"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="topmost">if set to <c>true</c> [topmost].</param>
        /// <param name="checkBoxInfo">The check box information.</param>
        /// <param name="showTimeMs">The show time in milliseconds.</param>
        public QuestionBox(string message, string caption = "Jalsalio UI", bool topmost = false, CheckBoxInfo checkBoxInfo = null,  int showTimeMs = -1)
            : base(message, caption, topmost, checkBoxInfo, showTimeMs)
        {
            KeyUp += QuestionBox_KeyUp;
            Loaded += QuestionBox_Loaded;
            InitializeComponent();

            BorderMessageArea.Background = BrushBackground;

            TextBlockMessage.Text = Message;
            // Yes, No and Cancel map to Confirm, Reject and Exit. These give true, false and null.
            TextBlockConfirm.Text = DisplayString.Yes;
            TextBlockReject.Text = DisplayString.No;
            TextBlockClose.Text = DisplayString.Cancel;
            ShowCheckBoxInformation(CheckBox, TextBlockCheckBox);

            // This runs before the window is shown. The Loaded handler sets focus again once the
            // buttons are laid out.
            ButtonClose.Focus();
        }

        /// <summary>
        /// Builds the box from a view message; the actions give the button captions and hide the
        /// buttons they do not offer. A null actions keeps the Yes, No and Cancel buttons.
        /// </summary>
        public QuestionBox(MVVM.ViewModel.ViewMessage message, DialogActions actions = null, bool topmost = false, CheckBoxInfo checkBoxInfo = null, int showTimeMs = -1)
            : this(message.Text, message.Caption, topmost, checkBoxInfo, showTimeMs)
        {
            if (actions != null)
            {
                if (actions.CanConfirm)
                {
                    TextBlockConfirm.Text = actions.TextConfirm != null ? actions.TextConfirm : DisplayString.Yes;
                }
                else
                {
                    ButtonConfirm.Visibility = Visibility.Collapsed;
                }

                if (actions.CanReject)
                {
                    TextBlockReject.Text = actions.TextReject != null ? actions.TextReject : DisplayString.No;
                }
                else
                {
                    ButtonReject.Visibility = Visibility.Collapsed;
                }

                if (actions.CanClose)
                {
                    TextBlockClose.Text = actions.TextClose != null ? actions.TextClose : DisplayString.Cancel;
                }
                else
                {
                    ButtonClose.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Handles the Loaded event of the QuestionBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void QuestionBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Must run after layout, because CalculatedHeight reads ActualHeight values that are 0
            // before loading.
            Height = CalculatedHeight;

            // Messages no taller than 48 are centred. Taller ones get a scrollbar when they
            // overflow.
            if (ScrollViewerMessage.ActualHeight <= 48)
            {
                BorderMessage.VerticalAlignment = VerticalAlignment.Center;
            }
            else
            {
                ScrollViewerMessage.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }

            // Initial focus goes to Close, or to Reject if Close is hidden. Confirm never gets
            // initial focus. If neither is visible, focus is left as it is.
            if (ButtonClose.IsVisible)
            {
                ButtonClose.Focus();
            }
            else if (ButtonReject.IsVisible)
            {
                ButtonReject.Focus();
            }
        }

        /// <summary>
        /// Key Up event handler for questionBox close buttons.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void QuestionBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape closes without assigning DialogResult, so the window keeps whatever
                // result was set before.
                Close();
            }

            // All key-ups are marked handled, not only Escape.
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
        /// Handles the Click event of the check box control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sets the dialog result to true.
        /// </summary>
        private void Confirm()
        {
            // WPF allows setting DialogResult only on a window shown with ShowDialog. Otherwise it
            // throws InvalidOperationException, so these buttons need a modal display.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Sets the dialog result to false.
        /// </summary>
        private void Reject()
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Sets the dialog result to null and closes messageBox.
        /// </summary>
        private void Exit()
        {
            // null is the Cancel result that Value and ValueBool report.
            DialogResult = null;
            Close();
        }

        /// <summary>
        /// Handles the Click event of the ButtonConfirm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ButtonConfirm_Click(object sender, RoutedEventArgs e)
        {
            Confirm();
            // Marked handled after closing, so the click does not bubble further.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Click event of the ButtonReject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ButtonReject_Click(object sender, RoutedEventArgs e)
        {
            Reject();
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Click event of the ButtonClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Exit();
            e.Handled = true;
        }

        /// <summary>
        /// Handles the KeyUp event of the ButtonClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void ButtonClose_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Handles the KeyUp event of the ButtonReject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void ButtonReject_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Handles the KeyUp event of the ButtonConfirm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void ButtonConfirm_KeyUp(object sender, KeyEventArgs e)
        {
        }
    }
}
