/*
 * Tells the user that a task set has finished successfully, and offers to open its log. The
 * message is formatted with the set's name. The View Log button is enabled only when the set's
 * options have log writing turned on. The log viewer is launched from the folder of the executing
 * assembly, with the log file path as its argument. Both buttons close the window.
 */
using System;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for WindowTaskSetFinished.xaml
    /// </summary>
    public partial class WindowTaskSetFinished : Window
    {
        #region Properties

        public DisplayString DisplayString { get; set; }

        private MainViewModel MainViewModel
        {
            get;
            set;
        }

        internal TaskSetViewModel ViewModel
        {
            get
            {
                return DataContext as TaskSetViewModel;
            }
        }

        #endregion Properties

        #region Constructors

        public WindowTaskSetFinished(TaskSetViewModel taskSetViewModel)
        {
            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

            DataContext = taskSetViewModel;
            InitializeComponent();
            // The set's Name fills the placeholder in the localized message.
            TextBlockMessage.Text = string.Format(DisplayString.TaskSetFinishedSuccessfully, ViewModel.Name);
            ButtonViewLog.IsEnabled = taskSetViewModel.OptionsViewModel.WriteLog;
        }

        #endregion Constructors

        #region Event Handler

        /// <summary>
        /// The UI culture is reset while the viewer is launched and restored afterwards. The window
        /// closes whether the launch succeeds or fails, and a failure is logged.
        /// </summary>
        private void ButtonViewLog_Click(object sender, RoutedEventArgs e)
        {
            var initialCulture = Thread.CurrentThread.CurrentUICulture;

            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);

                var filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), BCWipeGUI.Utils.LogViewerFileName);
                // Both the viewer path and the log path are wrapped in quotes, so paths with
                // spaces each stay a single argument on the command line.
                PathUtils.ExecuteCommandLine("\"" + filePath + "\"" + " \"" + ViewModel.OptionsViewModel.LogFilePath + "\"");
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(initialCulture);
                Close();
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion Event Handler
    }
}
