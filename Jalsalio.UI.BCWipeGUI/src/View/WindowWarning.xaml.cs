/*
 * Shows a warning dialog whose text comes from the constructor argument, then fits its height to
 * the content once it has rendered. Pressing OK closes it and hands the checkbox state back as the
 * dialog result. The read-more button opens a help topic, and shows and logs an error if the help
 * file is missing.
 */
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.Resources;
using Jalsalio.UI.Windows;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Windows.Threading;


namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for WindowWarning.xaml
    /// </summary>
    public partial class WindowWarning : Window
    {
        public ViewModel.DisplayString DisplayString { get; set; }

        public string SuggestionText { get; set; } = string.Empty;

        private const double HeaderHeight = 33;

        public WindowWarning( string warningText )
        {
            DisplayString = SimpleIoc.Default.GetInstance<ViewModel.DisplayString>();

            SuggestionText = warningText;

            InitializeComponent();

            TextBlockWarning.Text = SuggestionText;
        }

        protected override void OnContentRendered( EventArgs e )
        {
            base.OnContentRendered( e );

            // ActualHeight is only measured once content has rendered, so the window is sized here
            // rather than in the constructor; HeaderHeight adds the space above the grid.
            Height = GridMain.ActualHeight + HeaderHeight;
            
            ButtonOk.Focus();
        }

        private void ButtonOk_Click( object sender, RoutedEventArgs e )
        {
            // IsChecked is a nullable bool, so the caller gets the checkbox state rather than a
            // plain OK.
            DialogResult = CheckBoxShowNextTime.IsChecked;

            Close();
        }

        private void ButtonReadMore_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                HelpUtils.ShowHtmlHelp( HelpUtils.HelpFile.BCWipe, HelpUtils.HelpTopic.SwapFileEncryption );
            }
            catch ( FileNotFoundException )
            {
                MessageBox.Show( DisplayString.ErrorHelpFileNotFound, System.Windows.MessageBoxImage.Error );

                Logger.Instance.Log( DisplayString.ErrorHelpFileNotFound + ": " + HelpUtils.HelpFile.BCWipe );
            }
        }
    }
}
