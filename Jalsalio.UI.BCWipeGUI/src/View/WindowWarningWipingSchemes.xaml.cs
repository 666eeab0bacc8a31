/*
 * Code-behind for a dialog shown when wiping schemes have changed. The constructor resolves its
 * strings and view model from SimpleIoc and fills the text blocks, and once rendered the window
 * fits its height to the content. The OK button records whether the notice should appear again in
 * both AppSettingsViewModel and the shared Recent instance, and returns that choice as
 * DialogResult.
 */
using System.Windows;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using System.Windows.Documents;
using GalaSoft.MvvmLight;
using Jalsalio.UI.Windows;
using System.Diagnostics;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for WindowWarningWipingSchemes.xaml
    /// </summary>
    public partial class WindowWarningWipingSchemes : Window
    {
        public MainViewModel ViewModel { get { return DataContext as MainViewModel; } }
        public DisplayString DisplayString { get; set; }
        public Recent Recent { get { return SimpleIoc.Default.GetInstance<Recent>(); } }
        public string SuggestionText { get; set; } = string.Empty;
        private const double HeaderHeight = 33;

        /// <summary>
        /// DataContext and SuggestionText are set before InitializeComponent so XAML bindings see
        /// them on first load. The inlines are added afterwards because the named TextBlocks exist
        /// only once InitializeComponent has run.
        /// </summary>
        public WindowWarningWipingSchemes(string warningText)
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            DataContext = SimpleIoc.Default.GetInstance<MainViewModel>();
            SuggestionText = warningText;
            InitializeComponent();

            TextBlockWarning.Inlines.Add(new Run(DisplayString.WarningWipingSchemesUpdated) { FontWeight = FontWeights.Bold });
            TextBlockWarning.Inlines.Add("\n\n" + DisplayString.NewSchemesReplaced);
            TextBlockWarning1.Inlines.Add(DisplayString.OldSchemesEnterpriseAvailable);
        }

        protected override void OnContentRendered(System.EventArgs e)
        {
            base.OnContentRendered(e);
            // ActualHeight is known only after layout, which is why the height is set here;
            // HeaderHeight is added on top of the grid's measured height.
            Height = GridMain.ActualHeight + HeaderHeight;
            ButtonOk.Focus();
        }

        /// <summary>
        /// An indeterminate checkbox (null) counts as unchecked. RaisePropertyChanged is called
        /// explicitly so bindings to the setting refresh. DialogResult mirrors the saved choice, so
        /// the caller sees true when the user asked to see the notice again.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            var vm = SimpleIoc.Default.GetInstance<AppSettingsViewModel>();
            vm.ShowJalsalioSchemesWarning = CheckBoxShowNextTime.IsChecked.HasValue ? CheckBoxShowNextTime.IsChecked.Value : false;
            vm.RaisePropertyChanged("ShowJalsalioSchemesWarning");
            Recent.ShowJalsalioSchemesWarning = vm.ShowJalsalioSchemesWarning;
            DialogResult = vm.ShowJalsalioSchemesWarning;
            this.Close();
        }

        private void ButtonReadMore_Click(object sender, RoutedEventArgs e)
        {
            Logger.Instance.Try(() => Process.Start("https://www.vendor.example/faqs-bcwipe-home-edition"));
        }
        private void ButtonReadMore1_Click(object sender, RoutedEventArgs e)
        {
            Logger.Instance.Try(() => Process.Start("https://www.vendor.example/migrate-to-bcwipe-enterprise"));
        }
    }
}
