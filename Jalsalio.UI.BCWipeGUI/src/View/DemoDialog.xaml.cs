/*
 * Purchase prompt whose message defaults to a fixed English sentence unless the caller passes its
 * own; its two buttons hand the online shop and enterprise sales addresses to the shell.
 */
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.Windows;
using GalaSoft.MvvmLight.Ioc;
using System.Diagnostics;
using System.Windows;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for DemoDialog.xaml
    /// </summary>
    public partial class DemoDialog : Window
    {
        public DisplayString DisplayString { get; set; }

        public string UserText { get; set; } = string.Empty;

        /// <summary>
        /// Text is assigned before InitializeComponent so bindings read the final value.
        /// </summary>
        public DemoDialog(string userText = "Please purchase a valid license in")
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

            UserText = userText;

            InitializeComponent();
        }

        private void ButtonOnlineShop_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(DisplayString.NotLocalize_OnlineShopPage);
        }

        private void ButtonEnterpriseSales_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(DisplayString.NotLocalize_EnterpriseSalesPage);
        }
    }
}
