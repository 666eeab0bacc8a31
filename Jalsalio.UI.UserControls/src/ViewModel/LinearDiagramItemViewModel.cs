/*
 * Describes one segment of a linear diagram: its name, brush, percentage and width, as plain
 * properties without change notification.
 */
using Jalsalio.UI.MVVM.ViewModel;
using System.Windows.Media;

namespace Jalsalio.UI.UserControls.ViewModel
{

    public class LinearDiagramItemViewModel : ObservableObjectBase
    {
        public string Name { get; set; }

        public Brush Brush { get; set; }

        public double Percent { get; set; }

        public double Width { get; set; }
    }
}
