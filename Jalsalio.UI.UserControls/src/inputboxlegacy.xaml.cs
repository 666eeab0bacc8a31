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
    /// Input box 
    /// </summary>
    [Obsolete("Old version, use modern Jalsalio.UI.UserControls.Dialogs.InputBox")]
    public partial class InputBox : Window
    {
        /// <summary>
        /// Input box window
        /// </summary>
        /// <param name="question">Question</param>
        /// <param name="defaultAnswer">Initial answer text</param>
        public InputBox(string question, string defaultAnswer = "")
        {
            // The container lookup runs before InitializeComponent, so the OK and Cancel bindings
            // on DisplayString resolve against the registered instance; if nothing is registered,
            // DisplayStringStatic is used.
            DisplayString = SimpleIoc.Default.IsRegistered<DisplayString>() ? SimpleIoc.Default.GetInstance<DisplayString>() : DisplayStringStatic;
            ContentRendered += WindowInputBox_ContentRendered;
            Icon = IconStatic;
            InitializeComponent();
            SetBackground(BackgroundBrush);
            TextBlockMessage.Text = question;
            txtAnswer.Text = defaultAnswer;
            System.Windows.Forms.Application.EnableVisualStyles();
        }

        /// <summary>
        /// Quesion's icon
        /// </summary>
        public ImageSource QuestionIcon
        {
            get { return MessageIcon; }
        }

        /// <summary>
        /// Answer string
        /// </summary>
        public string Answer
        {
            get { return txtAnswer.Text; }
            set { txtAnswer.Text = value; }
        }

        /// <summary>
        /// Display string object
        /// </summary>
        public DisplayString DisplayString { get; set; } = new DisplayString();

        #region Events
        private void WindowInputBox_ContentRendered(object sender, EventArgs e)
        {
            // SelectAll before Focus means the first typed character replaces the default answer
            // instead of appending to it.
            txtAnswer.SelectAll();
            txtAnswer.Focus();

            // Window height is fitted to the rendered grid after first render. The extra 40 or 38
            // pixels cover chrome, with a message block under 31 pixels getting slightly more.
            if (TextBlockMessage.RenderSize.Height < 31)
            {
                Height = GridMain.RenderSize.Height + 40;
            }
            else
            {
                Height = GridMain.RenderSize.Height + 38;
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        #endregion
        #region Static property
        /// <summary>
        /// MessageBox icon
        /// </summary>
        public static ImageSource IconStatic { get; set; } = null;

        /// <summary>
        /// QuestionIcon
        /// </summary>
        public static ImageSource MessageIcon { get; set; } = new BitmapImage(new Uri("pack://application:,,,/Jalsalio.UI.UserControls;component/Images/Question.png"));

        /// <summary>
        /// BackgroundBrush
        /// </summary>
        public static Brush BackgroundBrush { get; set; } = null;

        /// <summary>
        /// DisplayString part that can be set in static way to present
        /// </summary>
        public static DisplayString DisplayStringStatic = new DisplayString();
        #endregion
        #region Methods
        /// <summary>
        /// A null brush keeps the background set in XAML, so themes only take effect when
        /// BackgroundBrush is assigned before construction.
        /// </summary>
        protected void SetBackground(Brush backgroundBrush)
        {
            if (backgroundBrush != null)
            {
                GridMain.Background = backgroundBrush;
            }
        }
        #endregion
    }
}
