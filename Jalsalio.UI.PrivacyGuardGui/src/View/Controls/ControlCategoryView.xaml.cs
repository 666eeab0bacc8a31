/*
 * Gives each group item in a category a background brush for its state: normal, hovered or
 * selected. The hover and click handlers read the item's GroupViewModel from the sender's
 * DataContext and set its VisualGroupItemBackground. A selected item keeps its brush until
 * something else changes it. When the control becomes visible, any group that has no brush yet
 * gets one, chosen by its IsSelected flag. A click also asks the owning WindowPrivacyGuard to
 * scroll to this category.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;

namespace Jalsalio.UI.PrivacyGuardGui.View.Controls
{
    /// <summary>
    /// Interaction logic for CategoryView.xaml
    /// </summary>
    public partial class ControlCategoryView : UserControl
    {
        public Button SelectedTab;

        /// <summary>
        /// This is null when DataContext is not a CategoryViewModel, yet the members below
        /// dereference it without a check, so they need a CategoryViewModel to be bound.
        /// </summary>
        public CategoryViewModel ViewModel => DataContext as CategoryViewModel;

        /// <summary>
        /// With several groups, 280 is taken off the panel width. For example, an ActualWidth of
        /// 1000 gives 720, while a single group gets the full 1000.
        /// </summary>
        public double GroupWidth
        {
            get
            {
                if (!ViewModel.IsSingleGroup)
                {
                    return (StackPanelMain.ActualWidth - 280);
                }
                return StackPanelMain.ActualWidth;
            }
        }
        
        /// <summary>
        /// The three brushes are shared by every group item of this control: near-white for normal,
        /// pale blue for selected and light grey for hovered.
        /// </summary>
        private readonly Brush GroupItemBackgroundBrushNormal = new SolidColorBrush(new Color
            {A = 255, R = 252, G = 252, B = 252});

        private readonly Brush GroupItemBackgroundBrushSelected = new SolidColorBrush(new Color
            {A = 255, R = 230, G = 246, B = 253});

        private readonly Brush GroupItemBackgroundBrushHighlighted = new SolidColorBrush(new Color
            {A = 255, R = 235, G = 235, B = 235});

        public ControlCategoryView()
        {
            InitializeComponent();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// A click on an already selected group does nothing. Otherwise the category's current
        /// SelectedGroup is repainted normal, the window scrolls to this category, and the clicked
        /// group is marked selected and painted.
        /// </summary>
        private void ButtonGroup_Click(object sender, RoutedEventArgs e)
        {
            GroupViewModel viewModel = (sender as Button).DataContext as GroupViewModel;
            if (!viewModel.IsSelected)
            {
                ViewModel.SelectedGroup.VisualGroupItemBackground = GroupItemBackgroundBrushNormal;

                WindowPrivacyGuard parentWindow = Window.GetWindow(this) as WindowPrivacyGuard;
                // The conditional call means nothing scrolls when the control is not hosted in a
                // WindowPrivacyGuard.
                parentWindow?.ScrollToCategoryControl(ViewModel.Index);

                viewModel.IsSelected = true;
                viewModel.VisualGroupItemBackground = GroupItemBackgroundBrushSelected;
            }
        }

        /// <summary>
        /// Hover only recolours unselected items, so a selected item keeps its selected brush while
        /// the pointer is over it.
        /// </summary>
        private void GridGroupItem_MouseEnter(object sender, MouseEventArgs e)
        {
            GroupViewModel viewModel = (sender as Grid).DataContext as GroupViewModel;
            if (viewModel.IsSelected == false)
            {
                viewModel.VisualGroupItemBackground = GroupItemBackgroundBrushHighlighted;
            }
        }

        private void GridGroupItem_MouseLeave(object sender, MouseEventArgs e)
        {
            GroupViewModel viewModel = (sender as Grid).DataContext as GroupViewModel;
            if (viewModel.IsSelected == false)
            {
                viewModel.VisualGroupItemBackground = GroupItemBackgroundBrushNormal;
            }
        }

        /// <summary>
        /// Only groups whose brush is still null are painted, so brushes already set by hover or
        /// click survive when the control is hidden and shown again.
        /// </summary>
        private void TheCategoryView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                foreach (GroupViewModel viewModel in ViewModel.Groups)
                {
                    if (viewModel.VisualGroupItemBackground == null)
                    {
                        if (viewModel.IsSelected)
                        {
                            viewModel.VisualGroupItemBackground = GroupItemBackgroundBrushSelected;
                        }
                        else
                        {
                            viewModel.VisualGroupItemBackground = GroupItemBackgroundBrushNormal;
                        }
                    }
                }
            }
        }
    }
}
