/*
 * Code-behind for a group view bound to a GroupViewModel through its DataContext. At construction
 * it subscribes to the element list's DataContextChanged. When the info hyperlink is clicked, it
 * passes the view model's LinkUrl to Process.Start.
 */
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.PrivacyGuard.Model.DAL;
using Jalsalio.UI.PrivacyGuard.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Jalsalio.UI.PrivacyGuard.View.Controls
{
    /// <summary>
    /// Interaction logic for ControlGroupView.xaml
    /// The view logic of GroupViewModel object. 
    /// </summary>
    public partial class ControlGroupView : UserControl
    {

        /// <summary>
        /// ViewModel should be set in current UI thread.
        /// </summary>
        public GroupViewModel ViewModel => (DataContext as GroupViewModel);

        public ControlGroupView()
        {
            InitializeComponent();

            ItemsControlElements.DataContextChanged += ItemsControlElements_DataContextChanged;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);            
        }

        void ItemsControlElements_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        void HyperlinkInfo_Click(object sender, RoutedEventArgs e)
        {
            // A null LinkUrl makes the click do nothing; ViewModel itself is not checked, so the
            // DataContext must be a GroupViewModel.
            if (ViewModel.LinkUrl != null)
            {
                System.Diagnostics.Process.Start(ViewModel.LinkUrl);
            }
        }

    }
}
