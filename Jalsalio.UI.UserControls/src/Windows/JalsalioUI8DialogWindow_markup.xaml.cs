/*
 * Concrete dialog window whose markup supplies the PART_ elements the base class reads. It has no
 * custom close button, so the base skips close button styling, and it sets a fixed title before
 * loading the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Jalsalio.UI.UserControls.Windows
{
    public partial class JalsalioUI8DialogWindow_markup : JalsalioUI8DialogWindow
    {
        protected override Button ButtonCloseWindow { get { return null; } }
        protected override Button ButtonCancel { get { return PART_ButtonCancel; } }

        protected override Border BorderWindow { get { return PART_BorderWindow; } }
        protected override Border BorderWindowTitleBar { get { return PART_BorderWindowTitleBar; } }
        protected override Border BorderWindowContent { get { return PART_BorderWindowContent; } }
        protected override Grid GridTitleBar { get { return PART_GridTitleBar; } }

        public JalsalioUI8DialogWindow_markup()
        {
            Title = "Jalsalio UI 8 dialog window";
            // PART_ fields exist only after InitializeComponent; the overrides are read later,
            // when handlers in the base run.
            InitializeComponent();
        }
    }
}
