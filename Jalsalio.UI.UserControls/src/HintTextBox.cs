/*
 * Shows a placeholder by writing the Hint string into Text in gray and tracking that state in
 * IsHintShown. Focus clears the hint and turns the text black, and losing focus with empty text
 * puts it back. Disabling clears it and re-enabling restores it. ReturnedText gives an empty
 * string while the hint is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// TextBox with hint text (Hint property)
    /// </summary>
    public class HintTextBox : TextBox
    {
        private static readonly DependencyProperty HintProperty =
            DependencyProperty.Register("Hint",
            typeof(string),
            typeof(HintTextBox),
                new FrameworkPropertyMetadata());

        private static readonly DependencyProperty ReturnedTextProperty =
            DependencyProperty.Register("ReturnedText",
            typeof(string),
            typeof(HintTextBox),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Hint text property
        /// </summary>
        public string Hint
        {
            set
            {
                SetValue(HintProperty, value);
                if (string.IsNullOrEmpty(Text))
                {
                    // The hint is placed only when the box is empty, so setting Hint never
                    // overwrites user text.
                    Text = Hint;
                    RegisterHintShown();
                }

                ToolTip = value;
            }
            private get
            {
                return (string)GetValue(HintProperty);
            }
        }

        private bool IsHintShown
        {
            get;
            set;
        }

        /// <summary>
        /// True until the first render, so OnRender applies the hint once.
        /// </summary>
        private bool _isStartup = true;

        #region public constructors
        ///<summary>
        /// Ctor 
        ///</summary>
        public HintTextBox()
        {
            GotFocus += HintTextBox_GotFocus;
            LostFocus += HintTextBox_LostFocus;
            TextChanged += HintTextBox_TextChanged;
            IsEnabledChanged += HintTextBox_IsEnabledChanged;
        }
        #endregion

        ///<summary>
        /// Overriden OnRender to show the hint on the first render when the text is empty
        ///</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (_isStartup)
            {
                if (string.IsNullOrEmpty(Text))
                {
                    Text = Hint;
                    RegisterHintShown();
                }

                _isStartup = false;
            }
        }

        private void HintTextBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsHintShown stays true while disabled, which is what lets re-enabling restore the
            // hint into the cleared text.
            if (IsHintShown)
            {
                if (!IsEnabled)
                {
                    Text = string.Empty;
                }
                else
                {
                    Text = Hint;
                }
            }
        }

        /// <summary>
        /// ReturnedText property
        /// </summary>
        public string ReturnedText
        {
            get
            {
                // While the hint is shown, callers get an empty string, never the placeholder.
                if (IsHintShown)
                {
                    return string.Empty;
                }

                return Text;
            }
            set
            {
                Text = value;
                SetValue(ReturnedTextProperty, value);

                // An empty value only marks the hint state in gray; the hint string itself returns
                // on the next LostFocus.
                if (string.IsNullOrEmpty(Text))
                {
                    RegisterHintShown();
                }
            }
        }

        private void RegisterHintShown()
        {
            Foreground = Brushes.Gray;
            IsHintShown = true;
        }

        private void RegisterHintHidden()
        {
            Foreground = Brushes.Black;
            IsHintShown = false;
        }

        private void HintTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Text))
            {
                RegisterHintShown();
                // The TextChanged this raises sees Text equal to Hint and so leaves the hint state
                // set.
                Text = Hint;
            }
        }

        private void HintTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsHintShown)
            {
                Text = string.Empty;
                RegisterHintHidden();
            }
        }

        private void HintTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only non-empty text that differs from Hint clears the hint state; text typed to
            // match the hint exactly stays gray, and ReturnedText reports it as empty.
            if (Text.Length > 0 && Text != Hint)
            {
                RegisterHintHidden();
            }
        }
    }
}
