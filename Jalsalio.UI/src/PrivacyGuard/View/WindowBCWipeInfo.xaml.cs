/*
 * Shows an information dialog whose caption, message and description come from the caller and are
 * stored before InitializeComponent so the XAML sees them. The choice is reported through
 * DialogResult: OK gives true, while Escape and "Try now" give false, and "Try now" also opens a
 * download page. Setting DialogResult is valid only when the window was opened with ShowDialog.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Jalsalio.UI.Windows;
using Jalsalio.UI.PrivacyGuard.ViewModel;

namespace Jalsalio.UI.PrivacyGuard.View
{
    /// <summary>
    /// Interaction logic for WindowBCWipeInfo.xaml
    /// </summary>
    public partial class WindowBCWipeInfo : Window
    {
        /// <summary>
        /// The window uses its own DisplayString instance, not the one held by the container.
        /// </summary>
        public DisplayString DisplayString { get; } = new DisplayString();

        public string CaptionText { get; set; } = string.Empty;

        public string MessageText { get; set; } = string.Empty;

        public string DescriptionText { get; set; } = string.Empty;

        /// <summary>
        /// Initializes a new instance of BCWipeInfoDialog with the associated information.
        /// </summary>
        /// <param name="captionText"></param>
        /// <param name="messageText"></param>
        /// <param name="descriptionText"></param>
        public WindowBCWipeInfo(string captionText, string messageText, string descriptionText)
        {
            CaptionText = captionText;
            MessageText = messageText;
            DescriptionText = descriptionText;
            InitializeComponent();
            Icon = new BitmapImage(new System.Uri("pack://application:,,,/PrivacyGuard;component/View/Images/PrivacyGuardSmall.png"));
        }

        private void HyperlinkBCWipe_Click(object sender, RoutedEventArgs e)
        {
            // Link opening goes through Logger.Instance.Try, the same way as the other shell
            // launches in these views.
            Logger.Instance.Try(() => System.Diagnostics.Process.Start("https://www.vendor.example/data-wiping/wipe-files-bcwipe"));
        }

        private void ButtonTryNow_Click(object sender, RoutedEventArgs e)
        {
            // The page is opened before DialogResult is set, so the caller gets false even though
            // the user chose to try.
            Logger.Instance.Try(() => System.Diagnostics.Process.Start("https://www.vendor.example/download/bcwipe"));
            DialogResult = false;
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void TheWindowBCWipeInfo_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape is handled here; other keys leave the dialog open.
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
                Close();
            }
        }
    }
}
