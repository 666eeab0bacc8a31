/*
 * Code-behind for a two-level WPF tree of elements and sub elements with check boxes. Dependency
 * properties carry styles and flags, and several setters also copy their value into the
 * TreeViewModel found in DataContext. The Checked and Unchecked handlers update view-model state,
 * then raise ElementIsCheckedChanged or SubElementIsCheckedChanged with the item's Id and new
 * state. The text buttons beside each box toggle it, which routes through those same handlers.
 * Read-only mode blocks toggling, and when set through its property it makes the sub-element
 * filter pass only checked items. Double-clicks open the folder part of a drive path in Explorer.
 */
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Jalsalio.UI.UserControls.TreeView;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Payload for both check events: the Id of the element or sub element whose box changed, and
    /// its new state, where true means checked.
    /// </summary>
    public class TreeItemIsCheckedChangedEventArgs
    {
        public string Id { get; set; }
        public Boolean NewValue { get; set; }
        public TreeItemIsCheckedChangedEventArgs(string id, bool newValue)
        {
            Id = id;
            NewValue = newValue;
        }
    }

    /// <summary>
    /// Interaction logic for TreeView.xaml
    /// </summary>
    public partial class TreeView : System.Windows.Controls.TreeView
    {
        /// <summary>
        /// Both check events use this signature; the handlers below pass a new
        /// TreeItemIsCheckedChangedEventArgs for each change.
        /// </summary>
        public delegate void ElementIsCheckedChangedDelegate(TreeItemIsCheckedChangedEventArgs packetReceived);

        /// <summary>
        /// Raised after the user checks or unchecks an element's box while the window is visible
        /// and the tree is editable.
        /// </summary>
        public event ElementIsCheckedChangedDelegate ElementIsCheckedChanged;

        public delegate void SubElementIsCheckedChangedDelegate(TreeItemIsCheckedChangedEventArgs packetReceived);

        /// <summary>
        /// Same as ElementIsCheckedChanged, but for sub-element boxes.
        /// </summary>
        public event SubElementIsCheckedChangedDelegate SubElementIsCheckedChanged;

        public static readonly DependencyProperty AdditionalStatsProperty =
            DependencyProperty.Register(nameof(AdditionalStats), typeof(bool), typeof(TreeView), new FrameworkPropertyMetadata(null));

        public bool AdditionalStats
        {
            get
            {
                return (bool)GetValue(AdditionalStatsProperty);
            }
            set
            {
                SetValue(AdditionalStatsProperty, value);
            }
        }


        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(TreeView), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Logic in this setter runs only when code assigns the CLR property. XAML and bindings
        /// call SetValue directly and skip it, so they leave the filter unchanged.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set
            {
                // Read-only mode shows only checked sub elements; editable mode shows all of them.
                if (value)
                {
                    SubElementsViewFilter = (obj) =>
                    {
                        return (obj as TreeViewSubElementViewModel).IsChecked;
                    };
                }
                else
                {
                    SubElementsViewFilter = (obj) =>
                    {
                        return true;
                    };
                }
                SetValue(IsReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// Registered publicly even though its wrapper is private, so markup can bind to the
        /// predicate that filters the sub-element view.
        /// </summary>
        public static readonly DependencyProperty SubElementsViewFilterProperty =
            DependencyProperty.Register(nameof(SubElementsViewFilter), typeof(Predicate<object>), typeof(TreeView), new FrameworkPropertyMetadata(null));

        private Predicate<object> SubElementsViewFilter
        {
            get { return (Predicate<object>)GetValue(SubElementsViewFilterProperty); }
            set
            {
                SetValue(SubElementsViewFilterProperty, value);
            }
        }

        public static readonly DependencyProperty IsSubElementCheckableProperty =
            DependencyProperty.Register(nameof(IsSubElementCheckable), typeof(bool), typeof(TreeView), new FrameworkPropertyMetadata(null));

        public bool IsSubElementCheckable
        {
            get { return (bool)GetValue(IsSubElementCheckableProperty); }
            set
            {
                SetValue(IsSubElementCheckableProperty, value);
                // After storing, the value is read back and copied into the view model if
                // DataContext is a TreeViewModel. The three style properties below follow the same
                // pattern.
                if (ViewModel != null)
                    ViewModel.IsSubElementCheckable = IsSubElementCheckable;
            }
        }

        public static readonly DependencyProperty CheckBox2StateStyleProperty =
            DependencyProperty.Register(nameof(CheckBox2StateStyle), typeof(Style), typeof(TreeView), new FrameworkPropertyMetadata(null));

        public Style CheckBox2StateStyle
        {
            get { return (Style)GetValue(CheckBox2StateStyleProperty); }
            set
            {
                SetValue(CheckBox2StateStyleProperty, value);
                if (ViewModel != null)
                    ViewModel.CheckBox2StateStyle = CheckBox2StateStyle;
            }
        }

        public static readonly DependencyProperty CheckBox3StateStyleProperty =
            DependencyProperty.Register(nameof(CheckBox3StateStyle), typeof(Style), typeof(TreeView), new FrameworkPropertyMetadata(null));

        public Style CheckBox3StateStyle
        {
            get { return (Style)GetValue(CheckBox3StateStyleProperty); }
            set
            {
                SetValue(CheckBox3StateStyleProperty, value);
                if (ViewModel != null)
                    ViewModel.CheckBox3StateStyle = CheckBox3StateStyle;
            }
        }

        public static readonly DependencyProperty ElementTextBlockStyleProperty =
            DependencyProperty.Register(nameof(ElementTextBlockStyle), typeof(Style), typeof(TreeView), new FrameworkPropertyMetadata(null));

        public Style ElementTextBlockStyle
        {
            get { return (Style)GetValue(ElementTextBlockStyleProperty); }
            set
            {
                SetValue(ElementTextBlockStyleProperty, value);
                if (ViewModel != null)
                    ViewModel.ElementTextBlockStyle = ElementTextBlockStyle;
            }
        }

        public static readonly DependencyProperty DisplayStringProperty =
            DependencyProperty.Register(nameof(DisplayString), typeof(Resources.Strings.Localization.LocalizableString), typeof(TreeView), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The caller's string source, of either generation of DisplayString.
        /// </summary>
        public Resources.Strings.Localization.LocalizableString DisplayString
        {
            get { return (Resources.Strings.Localization.LocalizableString)GetValue(DisplayStringProperty); }
            set
            {
                SetValue(DisplayStringProperty, value);
            }
        }

        /// <summary>
        /// Null whenever DataContext is not a TreeViewModel, which is why the setters check it
        /// before forwarding.
        /// </summary>
        private TreeViewModel ViewModel
        {
            get
            {
                return DataContext as TreeViewModel;
            }
        }
        public TreeView()
        {
            // Runs before InitializeComponent, while DataContext is not yet set, so the style
            // stays on the control only. FindResource throws if the key is not found in any
            // reachable resource dictionary.
            ElementTextBlockStyle = FindResource("TextBlockOrdinaryStyle8_1") as Style;
            // Each event starts with one handler, so the check handlers can invoke it without a
            // null check.
            ElementIsCheckedChanged = Jalsalio.UI.Utils.Functions.Empty1Arg.Invoke;
            SubElementIsCheckedChanged = Jalsalio.UI.Utils.Functions.Empty1Arg.Invoke;
            InitializeComponent();
            // If the control is read-only at this point, items come from the view model's
            // ReadOnlyItemsView, which requires DataContext to already be a TreeViewModel.
            if (IsReadOnly)
            {
                this.ItemsSource = ViewModel.ReadOnlyItemsView;
            }
            // These defaults go through the CLR setters, so IsSubElementCheckable is also pushed
            // into the view model if one is present.
            AdditionalStats = true;
            IsSubElementCheckable = true;
            Loaded += TreeView_Loaded;
            SizeChanged += TreeView_SizeChanged;

        }

        /// <summary>
        /// On load, raises an IsInProgress change on every element so its bindings re-read the
        /// value. Each item of ItemsSource must be a TreeViewElementViewModel, because the foreach
        /// casts it.
        /// </summary>
        private void TreeView_Loaded(object sender, RoutedEventArgs e)
        {
            if (ItemsSource != null)
            {
                foreach (TreeViewElementViewModel element in ItemsSource)
                {
                    element.RaisePropertyChanged(nameof(element.IsInProgress));
                }
            }
        }

        private void TreeView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// In all four Checked and Unchecked handlers, changes are ignored while the owning window
        /// is hidden or the tree is read-only. Only changes the user can see reach the view model
        /// and the events.
        /// </summary>
        private void CheckBoxElement_Checked(object sender, RoutedEventArgs e)
        {
            if (!Window.GetWindow(this).IsVisible)
                return;
            if (IsReadOnly)
                return;
            var element = ((sender as CheckBox).DataContext as TreeViewElementViewModel);
            // IsCheckedOnly is already true when IsChecked is assigned; keep this order.
            element.IsCheckedOnly = true;
            element.IsChecked = true;
            ElementIsCheckedChanged(new TreeItemIsCheckedChangedEventArgs(element.Id, true));
        }

        private void CheckBoxElement_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!Window.GetWindow(this).IsVisible)
                return;
            if (IsReadOnly)
                return;
            var treeViewElementViewModel = ((sender as CheckBox).DataContext as TreeViewElementViewModel);
            // Unlike checking, unchecking an element leaves IsCheckedOnly untouched.
            treeViewElementViewModel.IsChecked = false;
            ElementIsCheckedChanged(new TreeItemIsCheckedChangedEventArgs(treeViewElementViewModel.Id, false));
        }

        private void CheckBoxSubElement_Checked(object sender, RoutedEventArgs e)
        {
            if (!Window.GetWindow(this).IsVisible)
                return;
            if (IsReadOnly)
                return;

            var subElement = ((sender as CheckBox).DataContext as TreeViewSubElementViewModel);
            subElement.IsChecked = true;
            SubElementIsCheckedChanged(new TreeItemIsCheckedChangedEventArgs(subElement.Id, true));
        }

        private void CheckBoxSubElement_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!Window.GetWindow(this).IsVisible)
                return;
            if (IsReadOnly)
                return;
            var subElement = ((sender as CheckBox).DataContext as TreeViewSubElementViewModel);
            // Unchecking a sub element marks its parent element with IsCheckedOnly before the sub
            // element's own state changes.
            subElement.Element.IsCheckedOnly = true;
            subElement.IsChecked = false;
            SubElementIsCheckedChanged(new TreeItemIsCheckedChangedEventArgs(subElement.Id, false));
        }

        /// <summary>
        /// Clicking the text beside an element toggles the box that is the first child of the
        /// button's StackPanel; the resulting Checked or Unchecked event does the model update.
        /// Negating a null IsChecked yields null, so an indeterminate box stays indeterminate.
        /// </summary>
        private void ButtonElementCheckBoxText_Click(object sender, RoutedEventArgs e)
        {
            if (IsReadOnly)
                return;
            var checkBox = ((((((sender as Button).Parent as StackPanel)).Children[0]) as CheckBox));
            if (checkBox != null)
            {
                if (checkBox.IsEnabled)
                    checkBox.IsChecked = !checkBox.IsChecked;
            }
        }

        /// <summary>
        /// Here the box sits one level deeper: it is the first child of the first StackPanel child
        /// of the button's parent. Clicks on leaf sub elements are ignored.
        /// </summary>
        private void ButtonSubElementCheckBoxText_Click(object sender, RoutedEventArgs e)
        {
            if (IsReadOnly)
                return;
            var button = sender as Button;
            if ((button.DataContext as TreeViewSubElementViewModel).IsLeaf == true)
                return;
            var checkBox = (((button.Parent as StackPanel).Children[0] as StackPanel).Children[0] as CheckBox);
            if (checkBox != null)
            {
                if (checkBox.IsEnabled)
                    checkBox.IsChecked = !checkBox.IsChecked;
            }
        }

        private void ButtonDetails_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The button's DataContext is expected to be a path string.
            var path = (sender as Button).DataContext as string;
            TryOpenPathInExplorer(path);
        }

        private void ButtonCheckBoxText_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The sub element's Name is treated as a path.
            var @string = ((sender as Button).DataContext as TreeViewSubElementViewModel).Name;
            TryOpenPathInExplorer(@string);
        }

        /// <summary>
        /// Opens Explorer on the folder part of a path, meaning everything up to and including the
        /// last backslash, so C:\data\file.txt gives C:\data\. A string with no backslash becomes
        /// empty and is dropped by the length check.
        /// </summary>
        private void TryOpenPathInExplorer(string pathContainingString)
        {
            var path = pathContainingString.Substring(0, pathContainingString.LastIndexOf('\\') + 1);
            if (path.Length < 2)
                return;
            // Only drive-letter paths pass, with ':' as the second character. Any double quote is
            // rejected because the path is wrapped in quotes on the command line.
            if (path[1] != ':') return;
            if (path.IndexOf('"') >= 0) return;
            FileSystem.ExecuteCommandLine(@"explorer " + "\"" + path + "\"", string.Empty);
            // Blocks the calling thread, which is the UI thread for these handlers, for 200 ms
            // after launching.
            System.Threading.Thread.Sleep(200);
        }

        private void TextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
        }
    }
}
