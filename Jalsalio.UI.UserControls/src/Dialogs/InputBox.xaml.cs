using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.MVVM.ViewModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Jalsalio.UI.UserControls.Dialogs
{
    /// <summary>
    /// Interaction logic for InputBox.xaml
    /// </summary>
    public partial class InputBox : DialogBox
    {
        protected override double CalculatedHeight
        {
            get
            {
                // Sums the message grid, 25 + 25 + 5, the button row and the caption bar. For
                // example, 68 + 55 + 30 + 23 = 176.
                return GridMessage.ActualHeight + 25 + 25 + 5 + GridButtons.ActualHeight + SystemParameters.WindowCaptionHeight;
            }
        }

        /// <summary>
        /// Value as string
        /// </summary>
        public string ValueString
        {
            get
            {
                return Value as string;
            }
        }
        /// <summary>
        /// Initializes new instance of input box
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        /// <param name="value"></param>
        /// <param name="topmost"></param>
        /// <param name="checkBoxInfo"></param>
        /// <param name="showTimeMs"></param>
        public InputBox(string message, string caption = "Jalsalio UI", string value = null, bool topmost = false, CheckBoxInfo checkBoxInfo = null, int showTimeMs = ShowTimeInfinite) : base(message, caption, topmost, checkBoxInfo, showTimeMs) /* -1 is infinite */
        {
            // handle events
            this.KeyUp += InputBox_KeyUp;
            // Loaded fires only after the window is shown, so attaching it before
            // InitializeComponent is fine.
            this.Loaded += InputBox_Loaded;

            // The named elements used below are null until this call.
            InitializeComponent();
            if (value != null)
            {
                // A null value keeps the box empty rather than showing the text "null".
                TextBoxValue.Text = value;
            }

            // initialize
            BorderMessageArea.Background = BrushBackground;
            TextBlockMessage.Text = Message;

            // Default button texts come from DisplayString, which needs its service registered
            // before construction.
            TextBlockConfirm.Text = DisplayString.Ok;
            TextBlockClose.Text = DisplayString.Cancel;
            ShowCheckBoxInformation(CheckBox, TextBlockCheckBox);
        }


        /// <summary>
        /// Initializes new instance of input box
        /// </summary>
        /// <param name="message"></param>
        /// <param name="actions"></param>
        /// <param name="value"></param>
        /// <param name="topmost"></param>
        /// <param name="checkBoxProperties"></param>
        /// <param name="showTimeMs"></param>
        public InputBox(ViewMessage message, DialogActions actions = null, string value = null, bool topmost = false, CheckBoxInfo checkBoxProperties = null, int showTimeMs = ShowTimeInfinite) : this(message.Text, message.Caption, value, message.Topmost.HasValue ? message.Topmost.Value : topmost, checkBoxProperties, showTimeMs)
        {
            // A null actions keeps both buttons with the default Ok and Cancel texts.
            if (actions != null)
            {
                if (actions.CanConfirm)
                {
                    TextBlockConfirm.Text = actions.TextConfirm != null ? actions.TextConfirm : DisplayString.Ok;
                }
                else
                {
                    // With confirm hidden, the text can never be stored, so ValueString stays
                    // null.
                    ButtonConfirm.Visibility = Visibility.Collapsed;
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

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// okay
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonConfirm_Click(object sender, RoutedEventArgs e)
        {
            Confirm();
        }

        /// <summary>
        /// cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves Value and DialogResult null.
            this.Close();
        }

        /// <summary>
        /// confirms the input
        /// </summary>
        private void Confirm()
        {
            // Value is set only here. ValueString is therefore null after Cancel, Escape or the
            // close timer.
            Value = TextBoxValue.Text;
            // This sets DialogBox.DialogResult, so callers must read the result through the
            // DialogBox or InputBox type.
            this.DialogResult = true;
            Close();
        }

        /// <summary>
        /// eats Enter key on input line from keyb
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter is marked handled and does nothing. Only the confirm button stores the text.
            if (e.Key == Key.Return)
                e.Handled = true;
        }

        /// <summary>
        /// goes when sizes are changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxValue_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Recomputes the window height whenever text wrapping grows or shrinks the box.
            Height = CalculatedHeight;
        }

        /// <summary>
        /// Adjusts the layout when Loaded event fires
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // ActualHeight values are zero before layout, so the first sizing happens here.
            Height = CalculatedHeight;
            // 48 is the MinHeight of the message row. Messages that fit in it are centered
            // vertically instead of top-aligned.
            if (StackPanelMessage.ActualHeight <= 48)
            {
                BorderMessage.VerticalAlignment = VerticalAlignment.Center;
            }

            // Moves keyboard focus to the text box.
            this.TextBoxValue.Focus();
        }

        #region System events
        private void InputBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes without confirming and acts on key release.
            if (e.Key == Key.Escape)
            {
                Close();

            }
            // Every key-up is marked handled, not only Escape.
            e.Handled = true;
        }

        private void CheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }
        #endregion
    }
}
