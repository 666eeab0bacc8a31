/*
 * Shows the About window. The constructor fills the version and product text from a
 * container-provided string resource, and rendering sets the link texts and starts an animation
 * after a short delay. The click handlers open the home page, the support mail, the help file or
 * the release notes. Enter, Space or Escape close the window only after a fresh key press inside
 * it, tracked by _keyDownSeen.
 */
using Jalsalio.UI.BCWipe.Shared.Resources;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.PrivacyGuard2.View;
using Jalsalio.UI.Windows.Diagnostics;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using Application = System.Windows.Application;
using Jalsalio.UI.Resources.Strings;
using def = Jalsalio.UI.BCWipe.Shared.Resources;
using ctrls = Jalsalio.UI.UserControls;
using Storyboard = System.Windows.Media.Animation.Storyboard;
using Jalsalio.UI.PrivacyGuard2.Utils;

namespace Jalsalio.UI.PrivacyGuard2.View
{
    public partial class AboutDialog : Window
    {
        public string VersionString { get; set; }
        public string TaskManagerServiceVersionString { get; set; }
        public string CopyrightName => ((DisplayString) DisplayString).CopyrightName;
        public string AboutString => $"{((DisplayString) DisplayString).About} {((BCWipe.Shared.DisplayString)DisplayString).PrivacyGuard}";
        public DisplayStringPrivacyGuard2 DisplayString { get; } = new DisplayStringPrivacyGuard2();
        public string AboutText { get; set; } = string.Empty;

        /// <summary>
        /// Set only by a non-repeat key press seen by this window, so a key release left over from
        /// the keystroke that opened the dialog cannot close it in Window_KeyUp.
        /// </summary>
        private bool _keyDownSeen;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (!e.IsRepeat)
                _keyDownSeen = true;
        }

        public AboutDialog()
        {
            // Replaces the instance created by the property initializer with the one registered in
            // the container. It and the version text are set before InitializeComponent, so they
            // hold their final values when the XAML loads.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayStringPrivacyGuard2>();
            VersionString = "v" + Utils.Application.Version;
            AboutText = $"{((BCWipe.Shared.DisplayString) DisplayString).PrivacyGuard}" +
                        $" {VersionString} for Windows";

            InitializeComponent();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            TextBlockJalsalioHomePage.Text = @"http://www.vendor.example";
            TextBlockSupportEmail.Text = "mailto:support@vendor.example";

            // The delay runs on a background task so the UI thread keeps rendering; the storyboard
            // itself is started through the dispatcher because the window's resources belong to
            // the UI thread.
            new Task(()=> {

                //have to wait a little bit before playing the storyboard otherwise FPS
                //drops to lower values (2-3) and chunks of buttons become black
                //on animation performe
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                       (System.Action)(() => {
                           ((Storyboard)Resources["Storyboard"]).Begin();
                }));
            }).Start();

            ButtonOk.Focus();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonHomePage_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(@"http://www.vendor.example");
        }

        private void ButtonEmail_Click(object sender, RoutedEventArgs e)
        {
            // The resource string is a format whose {0} receives VersionString, which is "v"
            // followed by the application version.
            Process.Start(string.Format(Strings.EmailJalsalioSupportPrivacyGuard, VersionString));
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (_keyDownSeen && (e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.Escape))
                Close();
        }

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HelpUtils.ShowHtmlHelp(HelpUtils.HelpFile.PrivacyGuard, HelpUtils.HelpTopic.ContextId);
            }
            catch (FileNotFoundException)
            {
                // A missing help file is logged and reported through the main window's message
                // view instead of propagating from the click handler.
                DebugLogger.Instance.Log($"{DisplayString.ErrorHelpFileNotFound}: {HelpUtils.HelpFile.PrivacyGuard}");
                var vm = new ViewMessage
                {
                    Text = DisplayString.ErrorHelpFileNotFound,
                    Kind = ViewMessage.MessageKind.Error
                };

                ((Application.Current.MainWindow as IMainView)).ShowSimpleMessage(vm);
            }            
        }

        private void HyperlinkUpdateLink_Click(object sender, RoutedEventArgs e)
        {
            // A failure to launch the release-notes page is handled by DebugLogger.Try rather than
            // thrown from the click handler.
            DebugLogger.Instance.Try(()=> {
                Process.Start("http://www.vendor.example/product-release-notes-privacy-guard");
            });
        }
    }
}
