/*
 * Draws a horizontal bar diagram: ItemsControlRects shows one templated item per entry in
 * ItemsSource, and on each size change the "Rectangle" in each item's template gets a width equal
 * to that item's Percent of the control's width. The ItemsSource getter is what hands the list to
 * ItemsControlRects, and Resize depends on that read. LineHeight and Brushes only store values
 * here. The control is never a tab stop and lets mouse input pass through.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Jalsalio.UI.UserControls.ViewModel;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    ///     Interaction logic for LinearDiagram.xaml
    /// </summary>
    public partial class LinearDiagram
    {
        #region VARIABLE INITIALIZATION

        public IList<LinearDiagramItemViewModel> ItemsSource
        {
            get
            {
                // Reading the property reassigns the items control's source as a side effect.
                ItemsControlRects.ItemsSource = GetValue(ItemsSourceProperty) as IList<LinearDiagramItemViewModel>;
                return GetValue(ItemsSourceProperty) as IList<LinearDiagramItemViewModel>;
            }
            set => SetValue(ItemsSourceProperty, value);
        }

        public double LineHeight
        {
            get => (double)GetValue(LineHeightProperty);
            set => SetValue(LineHeightProperty, value);
        }

        public IDictionary<int, Brush> Brushes
        {
            get => (IDictionary<int, Brush>)GetValue(BrushesProperty);
            set => SetValue(BrushesProperty, value);
        }

        #endregion

        public LinearDiagram()
        {
            InitializeComponent();

            SizeChanged += LinearDiagram_SizeChanged;

            IsTabStop = false;
            // Hit testing is off, so clicks reach whatever lies beneath the diagram.
            IsHitTestVisible = false;
        }

        private void LinearDiagram_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            Resize(e.NewSize);
        }

        private void Resize(Size newSize)
        {
            // Re-evaluates the property, then reads it only for the getter's side effect of
            // pushing the current list into ItemsControlRects.
            InvalidateProperty(ItemsSourceProperty);
            _ = ItemsSource;

            // Forces a layout pass so item containers exist before ContainerFromItem is asked for
            // them.
            ItemsControlRects.UpdateLayout();

            if (ItemsSource != null)
                foreach (var item in ItemsSource)
                {
                    var container = ItemsControlRects.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;

                    // Applying the template first lets FindName locate the named Rectangle inside
                    // the container.
                    container.ApplyTemplate();

                    var rect = ItemsControlRects.ItemTemplate.FindName("Rectangle", container) as System.Windows.Shapes.Rectangle;

                    // Widths under one pixel are skipped, and that rectangle keeps its previous
                    // width. At 400 px, Percent 25 gives 100, while Percent 0.2 gives 0.8 and is
                    // skipped.
                    if (newSize.Width * item.Percent / 100 < 1)
                        continue;

                    var width = newSize.Width * item.Percent / 100;
                    if (width < 1)
                        width = 1;

                    rect.Width = width;
                }
        }

        #region DEPENDENCY PROPERTY = ITEMS SOURCE

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource),
            typeof(List<LinearDiagramItemViewModel>),
            typeof(LinearDiagram),
            new FrameworkPropertyMetadata(null)
        );

        #endregion

        #region DEPENDENCY PROPERTY = LINE HEIGHT

        public static readonly DependencyProperty LineHeightProperty = DependencyProperty.Register(
            nameof(LineHeight),
            typeof(double),
            typeof(LinearDiagram),
            new FrameworkPropertyMetadata(null)
        );

        #endregion

        #region DEPENDENCY PROPERTY = BRUSHES

        public static readonly DependencyProperty BrushesProperty = DependencyProperty.Register(
            nameof(Brushes),
            typeof(IDictionary<int, Brush>),
            typeof(LinearDiagram),
            new FrameworkPropertyMetadata(null)
        );

        #endregion
    }
}
