/*
 * About window listing product and component versions with links to the home page and support
 * address. The constructor reads the product versions of BCWipe.dll and the task manager
 * executable once, turning failures into bracketed placeholders, and OnRender puts them together
 * with the application name and version into the about text.
 */
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.Windows;
using GalaSoft.MvvmLight.Ioc;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        /// <summary>
        /// Taken from SimpleIoc before InitializeComponent so XAML bindings find it already set.
        /// </summary>
        public DisplayString DisplayString { get; set; }

        public string AboutText { get; set; }

        public string BCWipeDllVersionString { get; set; }

        public string TaskManagerServiceVersionString { get; set; }

        public AboutDialog()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

            FileVersionInfo dllVersion = null;
            try
            {
                // BCWipe.dll is looked up in a "Shared" folder next to the folder derived from the
                // application base directory through GetParent and Parent.
                dllVersion = FileVersionInfo.GetVersionInfo(Path.Combine(Directory.GetParent(System.AppDomain.CurrentDomain.BaseDirectory).Parent.FullName, "Shared", BCWipeGUI.Utils.BCWipeDllName));
                BCWipeDllVersionString = "v" + dllVersion.ProductVersion;
            }
            catch (FileNotFoundException)
            {
                BCWipeDllVersionString = "<" + DisplayString.FileNotPresent + ">";
            }
            catch
            {
                BCWipeDllVersionString = "<" + DisplayString.Error + ">";
            }

            FileVersionInfo serviceVersion = null;
            try
            {
                // The task manager executable is expected directly in the application base
                // directory.
                serviceVersion = FileVersionInfo.GetVersionInfo(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, BCWipeGUI.Utils.TaskManagerExeName));
                TaskManagerServiceVersionString = "v" + serviceVersion.ProductVersion;
            }
            catch (FileNotFoundException)
            {
                TaskManagerServiceVersionString = "<" + DisplayString.FileNotPresent + ">";
            }
            catch
            {
                TaskManagerServiceVersionString = "<" + DisplayString.Error + ">";
            }

            InitializeComponent();
        }

        /// <summary>
        /// The text is assigned during render; AboutText has no change notification, so it is
        /// handed to its TextBlock here like the two link texts.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Three lines: product name with the DLL version, this executable's name with its
            // assembly version, and the task manager version.
            AboutText = DisplayString.NotLocalize_BCWipe + " " + BCWipeDllVersionString + " for Windows" + "\n" +
                string.Format("{0} v{1}\n", BCWipeGUI.Utils.ExecutableFileNameOnly, BCWipeGUI.Utils.VersionApplication) +
                DisplayString.NotLocalize_BCWipe + " Task Manager" + " " + TaskManagerServiceVersionString;
            TextBlockAbout.Text = AboutText;
            TextBlockJalsalioHomePage.Text = DisplayString.WebPageJalsalio;
            TextBlockSupportEmail.Text = DisplayString.EmailJalsalioSupport;
            ((Storyboard)this.Resources["Storyboard"]).Begin();
        }

        /// <summary>
        /// Title text made from the localised "About" word and the product name.
        /// </summary>
        public string AboutString
        {
            get
            {
                return DisplayString.About + " " + DisplayString.NotLocalize_BCWipe;
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ButtonHomePage_Click(object sender, RoutedEventArgs e)
        {
            // The configured page string is handed to the shell, which opens it with the default
            // handler.
            Process.Start(DisplayString.WebPageJalsalio);
        }

        private void ButtonEmail_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(DisplayString.EmailJalsalioSupport);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Return or Space closes the dialog like the OK button.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                this.Close();
            }
        }
    }
}
