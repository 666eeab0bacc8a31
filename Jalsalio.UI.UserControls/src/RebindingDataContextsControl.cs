/*
 * A UserControl subclass whose constructor does nothing beyond calling the base constructor.
 */
using System.Windows.Controls;

namespace Jalsalio.UI.UserControls
{
    public class RebindingDataContextsControl : UserControl
    {
        public RebindingDataContextsControl() : base()
        {

        }
    }
}
