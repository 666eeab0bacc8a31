/*
 * Shows a modal warning about SSD drives and offers to hide it in future. Its result tells the
 * caller whether to go on with saving. The window fits its height to the content after the first
 * render. A read-more button opens the SSD help topic.
 */
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for <see cref="WindowWarningSsd"/>.
    /// </summary>
    public partial class WindowWarningSsd : Window
    {
        /// <summary>
        /// Added to the content grid's height so that the window's title area fits.
        /// </summary>
        private const double HeaderHeight = 33;

        public DisplayString DisplayString { get; set; }

        public string SuggestionText { get; set; } = string.Empty;

        public WindowWarningSsd(string driveName, string suggestionText)
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            // Fills the drive name into the suggestion text, which the dialog then shows after two
            // other warning paragraphs.
            SuggestionText = string.Format(suggestionText, driveName);
            InitializeComponent();

            // The text is not added in XAML to avoid the search for a translatable text in the code
            TextBlockWarning.Inlines.Add(new Run(DisplayString.WarningSsdDetected) { FontWeight = FontWeights.Bold });
            TextBlockWarning.Inlines.Add("\n\n" + DisplayString.WarningSsdDetected1);
            TextBlockWarning.Inlines.Add("\n\n" + SuggestionText);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Once content is rendered, sizes the window to the measured grid plus the header.
            // Cancel gets focus, so pressing Enter or Space does not confirm by accident.
            Height = GridMain.ActualHeight + HeaderHeight;

            ButtonCancel.Focus();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            AppSettingsViewModel appSettingsViewModel = SimpleIoc.Default.GetInstance<AppSettingsViewModel>();
            // Stores the checkbox state as the setting that decides whether this warning is shown
            // again; an indeterminate (null) state counts as unchecked.
            appSettingsViewModel.ShowSsdWarning = CheckBoxShowNextTime.IsChecked == null
                ? false
                : (bool)CheckBoxShowNextTime.IsChecked;
            appSettingsViewModel.RaisePropertyChanged("ShowSsdWarning");

            DialogResult = true;
            this.Close();
        }

        private void ButtonReadMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the help file is missing, shows an error and logs it instead of throwing.
                HelpUtils.ShowHtmlHelp(HelpUtils.HelpFile.BCWipe, HelpUtils.HelpTopic.SsdDrives);
            }
            catch(FileNotFoundException)
            {
                // This error is only theoretically possible if the user has manually deleted the help file
                MessageBox.Show(DisplayString.ErrorHelpFileNotFound, MessageBoxImage.Error);
                Windows.Logger.Instance.Log(DisplayString.ErrorHelpFileNotFound + ": " + HelpUtils.HelpFile.BCWipe);

                return;
            }
        }
    }
}
