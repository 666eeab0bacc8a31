/*
 * Shows help text in a popup toggled by a question button; when the button loses focus the popup
 * closes and the focus loss is re-raised as this control's own LostFocus event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Interaction logic for HelpPopup.xaml
    /// </summary>
    public partial class HelpPopup : UserControl
    {
        #region public constructors
        public HelpPopup()
        {
            InitializeComponent();
        }
        #endregion

        #region public properties

        /// <summary>
        /// Sets the help text
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Common")]
        [System.ComponentModel.Description("Sets the help text")]
        [System.ComponentModel.Browsable(true)]
        public string HelpText
        {
            set
            {
                // The text block is written directly because a value set through SetValue or a
                // binding bypasses this setter.
                SetValue(HelpTextProperty, value);
                TextBlockPopup.Text = value;
            }

            private get
            {
                // Reading also copies the stored value into the popup text.
                TextBlockPopup.Text = (string)GetValue(HelpTextProperty);
                return (string)GetValue(HelpTextProperty);
            }
        }

        #endregion

        #region constants
        ///<summary>
        /// Is used with Binding
        ///</summary>
        private static readonly DependencyProperty HelpTextProperty =
            DependencyProperty.Register("HelpText",
            typeof(string),
            typeof(HelpPopup),
            new FrameworkPropertyMetadata());
        #endregion

        #region Events

        private void ButtonQuestion_Click(object sender, RoutedEventArgs e)
        {
            PopupHelpText.IsOpen = !PopupHelpText.IsOpen;
        }

        public delegate void LostFocusEventHandler(object sender, RoutedEventArgs e);

        /// <summary>
        /// The new modifier hides UIElement.LostFocus, so only code holding a HelpPopup-typed
        /// reference subscribes to this one.
        /// </summary>
        public new event LostFocusEventHandler LostFocus;
        #endregion

        private void ButtonQuestion_LostFocus(object sender, RoutedEventArgs e)
        {
            PopupHelpText.IsOpen = false;

            // Handlers see the HelpPopup, not the inner button, as the event source.
            e.Source = this;

            if (LostFocus != null)
                LostFocus(this, e);
        }
    }
}
