/*
 * Shows the About window. The constructor builds the version and about texts before
 * InitializeComponent, so the values exist when the XAML loads. Each render pass fills the link
 * text blocks and starts a task that waits half a second and then begins the "Storyboard" resource
 * on the UI dispatcher. The buttons and keys close the window, open links through the shell, or
 * show the help topic.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.PrivacyGuard.ViewModel;
using Jalsalio.UI.Windows;

namespace Jalsalio.UI.PrivacyGuard.View
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        /// <summary>
        /// Opened by HyperlinkUpdateLink_Click through Logger.Instance.Try rather than directly.
        /// </summary>
        private const string UrlUpdates = "https://www.vendor.example/release-notes-bcwipe-privacy-guard-windows-10-and-windows-11";

        #region Properties
        public string VersionString { get; set; }

        public string TaskManagerServiceVersionString { get; set; }

        public string CopyrightName { get { return "Copyright"; } }

        /// <summary>
        /// Joins two DisplayString texts with a single space.
        /// </summary>
        public string AboutString
        {
            get { return DisplayString.About + " " + DisplayString.PrivacyGuard; }
        }

        /// <summary>
        /// The dialog uses its own DisplayString instance, not the one held by SimpleIoc.
        /// </summary>
        public DisplayString DisplayString { get; } = new DisplayString();

        public string AboutText { get; set; } = string.Empty;
        #endregion

        public AboutDialog()
        {
            // The version text is "v" followed by the Version's ToString result, and AboutText
            // places it between the product text and " for Windows".
            VersionString = "v" + Utils.Application.Version.ToString();
            AboutText = DisplayString.PrivacyGuard + " " + VersionString + " for Windows";
            InitializeComponent();
        }

        /// <summary>
        /// OnRender can run more than once, and each run assigns the texts again and starts another
        /// delayed storyboard task.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Display home page link.
            TextBlockJalsalioHomePage.Text = "http://www.vendor.example";

            TextBlockSupportEmail.Text = "mailto:support@vendor.example";

            // Start the storyboard after a short delay.
            Task changeVisibilityTask = new Task(() =>
            {
                // The wait runs on a pool thread so the window stays responsive, and Begin is
                // marshalled through Dispatcher.Invoke because the storyboard belongs to the UI
                // thread.
                System.Threading.Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    (Resources["Storyboard"] as System.Windows.Media.Animation.Storyboard).Begin();
                }));
            });
            changeVisibilityTask.Start();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonHomePage_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example");
        }

        private void ButtonEmail_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("mailto:support@vendor.example");
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Return, Space and Escape all close the window the same way the OK button does.
            if (e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a missing help file is caught and reported; MessageBox here resolves to
                // View.MessageBox from this namespace, so the error gets the application's caption
                // and icon.
                HelpUtils.ShowHtmlHelp(HelpUtils.HelpFile.Jpg20, HelpUtils.HelpTopic.About);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                Logger.Instance.Log(DisplayString.ErrorHelpFileNotFound + ": " + HelpUtils.HelpFile.Jpg20);
                MessageBox.Show(DisplayString.ErrorHelpFileNotFound, MessageBoxImage.Error);
            }
        }

        private void HyperlinkUpdateLink_Click(object sender, RoutedEventArgs e)
        {
            Logger.Instance.Try(() => Process.Start(UrlUpdates));
        }
    }
}
