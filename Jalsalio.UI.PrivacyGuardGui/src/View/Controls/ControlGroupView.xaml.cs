/*
 * Code-behind for a group panel: it exposes its data context as a group view model and, when the
 * info hyperlink is clicked, passes the view model's link address to Process.Start so the link is
 * opened from the view.
 */
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;

namespace Jalsalio.UI.PrivacyGuardGui.View.Controls
{
    /// <summary>
    /// Interaction logic for ControlGroupView.xaml
    /// </summary>
    public partial class ControlGroupView : UserControl
    {
        /// <summary>
        /// Null whenever the data context is not a GroupViewModel, because the cast uses as.
        /// </summary>
        public GroupViewModel ViewModel => DataContext as GroupViewModel;

        public ControlGroupView()
        {
            InitializeComponent();
            ItemsControlElements.DataContextChanged += ItemsControlElements_DataContextChanged;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            return;
        }

        private void ItemsControlElements_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void HyperlinkInfo_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is started when the view model has no link address.
            if (ViewModel.LinkUrl != null)
            {
                System.Diagnostics.Process.Start(ViewModel.LinkUrl);
            }
        }
    }
}
