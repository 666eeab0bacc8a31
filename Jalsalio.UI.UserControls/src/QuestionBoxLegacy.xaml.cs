using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.Resources.Localization;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Represents question asked user.
    /// </summary>
    [Obsolete("Old version, use modern Jalsalio.UI.UserControls.Dialogs.QuestionBox")]
    public partial class QuestionBoxLegacy : Window
    {
        #region ctor
        /// <summary>
        /// Question Window
        /// </summary>
        /// <param name="question">Question</param>
        /// <param name="title">Title</param>
        /// <param name="defaultAnswer">Focused answer: yes, no, or cancel when not set</param>
        /// <param name="buttonTextCancel"></param>
        /// <param name="buttonTextOk"></param>
        /// <param name="buttonTextNo"></param>
        /// <param name="isYesNo">aks with yes/no instead of ok/cancel</param>
        /// <param name="topmost"></param>
        /// <param name="checkBoxText">Checkbox text</param>
        /// <param name="isChecked">is checkbox checked</param>
        public QuestionBoxLegacy(string question, string title = "Question", bool? defaultAnswer = null, string buttonTextCancel = null,
            string buttonTextOk = null, string buttonTextNo = null, bool isYesNo = false, bool topmost = false, string checkBoxText = null,
            bool isChecked = false)
        {
            // Icon, DisplayString and button texts are set before InitializeComponent so the XAML
            // bindings read the final values on first load.
            Topmost = topmost;
            
            var pathPng = @"pack://application:,,,/Jalsalio.UI.UserControls;component/Images/";
            ((Window)this).Icon = Icon ?? new BitmapImage(new Uri(pathPng + "Jalsalio.png"));
            // Same fallback as the message box: a missing container registration is tolerated only
            // when DisplayStringStatic is non-null.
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
            
            ContentRendered += Window_ContentRendered;
            // A null button text falls back to the localized default; an empty string is kept and
            // shows a blank button.
            ButtonTextOk = buttonTextOk == null ? DisplayString.Ok : buttonTextOk;
            ButtonTextNo = buttonTextNo == null ? DisplayString.No : buttonTextNo;
            ButtonTextCancel = buttonTextCancel == null ? DisplayString.Cancel : buttonTextCancel;
            InitializeComponent();
            // A null checkBoxText hides the checkbox but keeps its space. isChecked is then
            // ignored and CheckBoxResult stays true.
            if (checkBoxText == null)
            {
                CheckBox.Visibility = Visibility.Hidden;
            }
            else
            {
                TextBlockCheckBox.Text = checkBoxText;
                CheckBox.IsChecked = isChecked;
                CheckBoxResult = isChecked;
            }
            SetBackground(BackgroundBrush);
            // The No button is collapsed unless isYesNo, yet a defaultAnswer of false still
            // focuses it.
            ButtonNo.Visibility = isYesNo ? Visibility.Visible : Visibility.Collapsed;
            TextBlockMessage.Text = question;
            Title = title;
            _defaultAnswer = defaultAnswer;
            System.Windows.Forms.Application.EnableVisualStyles();
        }
        #endregion
        #region Variables
        /// <summary>
        /// The constructor always overwrites this, so its initial false is never seen.
        /// </summary>
        private bool? _defaultAnswer = false;
        #endregion
        #region Properties
        /// <summary>
        /// Question's icon
        /// </summary>
        public ImageSource QuestionIcon
        {
            get { return MessageIcon; }
        }
        /// <summary>
        /// Button text NO displayed in window
        /// </summary>
        public string ButtonTextNo { get; set; }
        /// <summary>
        /// Button text Ok displayed in window
        /// </summary>
        public string ButtonTextOk { get; set; } = string.Empty;
        /// <summary>
        /// Button text Cancel displayed in window
        /// </summary>
        public string ButtonTextCancel { get; set; } = string.Empty;
        /// <summary>
        /// DisplayString is vutual class that has string variables defined. We can switch Displaystrings class to display a different language.
        /// </summary>
        public DisplayString DisplayString { get; set; } = new DisplayString();
        /// <summary>
        /// DialogResult
        /// </summary>
        public new bool? DialogResult { get; set; } = false;
        /// <summary>
        /// CheckboxResult
        /// </summary>
        public bool CheckBoxResult { get; set; } = true;
        #endregion
        #region Static properties
        /// <summary>
        /// Icon of the window
        /// </summary>
        public static ImageSource Icon { get; set; } = null;

        /// <summary>
        /// MessageIcon is a Question.png stored in the resourses
        /// </summary>
        public static ImageSource MessageIcon { get; set; } = new BitmapImage(new Uri(@"pack://application:,,,/Jalsalio.UI.UserControls;component/Images/Question.png")); 
        
        /// <summary>
        /// DisplayString part that can be set in static way to present
        /// </summary>
        public static DisplayString DisplayStringStatic = new DisplayString();

        /// <summary>
        /// Background of the window
        /// </summary>
        public static Brush BackgroundBrush { get; set; } = null;
        #endregion
        #region Events
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Default focus maps true to OK, false to No and null to Cancel. No button is
            // IsDefault or IsCancel, so Enter acts on the focused button and Escape does nothing.
            if (_defaultAnswer.HasValue)
            {
                if (_defaultAnswer.Value)
                {
                    ButtonOk.Focus();
                }
                else
                {
                    ButtonNo.Focus();
                }
            }
            else
            {
                ButtonCancel.Focus();
            }
            
            // As in the other boxes, height is fitted to the rendered grid, with 27 extra pixels
            // for short messages and 30 otherwise.
            if (TextBlockMessage.RenderSize.Height < 30)
            {
                Height = GridMain.RenderSize.Height + 27;
            }
            else
            {
                Height = GridMain.RenderSize.Height + 30;
            }
        }

        /// <summary>
        /// The shadowing DialogResult is assigned instead of Window.DialogResult, so Close is
        /// called explicitly to end the dialog.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = null;
            Close();
        }

        #endregion
        #region Methods
        protected void SetBackground(Brush backgroundBrush)
        {
            if (backgroundBrush != null)
            {
                GridMain.Background = backgroundBrush;
            }
        }

        /// <summary>
        /// This returns the shadowing DialogResult property, so closing with the window's X leaves
        /// the initial false, the same as No.
        /// </summary>
        public new bool? ShowDialog()
        {
            base.ShowDialog();
            return DialogResult;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate state counts as unchecked.
            CheckBoxResult = CheckBox.IsChecked == true;
        }
        #endregion
    }
}
