using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Jalsalio.UI.PrivacyGuardGui.View.Controls
{
    /// <summary>
    /// Interaction logic for ControlElementView.xaml
    /// </summary>
    public partial class ControlElementView : UserControl
    {

        /// <summary>
        /// ViewModel should be set in current UI thread.
        /// </summary>
        public GroupElementViewModel ViewModel => (DataContext as GroupElementViewModel);

        public ControlElementView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the link through the shell's default handler when one is set. A null LinkUrl does
        /// nothing, but a null ViewModel would throw.
        /// </summary>
        void HyperlinkInfo_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.LinkUrl != null)
            {
                System.Diagnostics.Process.Start(ViewModel.LinkUrl);
            }
        }
    }
}
