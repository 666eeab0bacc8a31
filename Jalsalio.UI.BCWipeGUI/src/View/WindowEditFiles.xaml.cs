using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for WindowEditFiles.xaml: one "delete with wiping" record, a folder with
    /// the patterns it includes or excludes (separated by ';'), or a single file path when neither
    /// box is ticked. Given a record, the window starts from it.
    /// </summary>
    public partial class WindowEditFiles : Window
    {
        public DisplayString DisplayString { get; set; }

        public string Folder => TextBoxFolder.Text.Trim();

        /// <summary>
        /// Null when the box is not ticked or the text is empty.
        /// </summary>
        public string Includes => CheckBoxInclude.IsChecked == true && !string.IsNullOrEmpty(TextBoxIncludes.Text) ? TextBoxIncludes.Text : null;

        public string Excludes => CheckBoxExclude.IsChecked == true && !string.IsNullOrEmpty(TextBoxExcludes.Text) ? TextBoxExcludes.Text : null;

        public WindowEditFiles(FilesEntry filesEntry)
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            InitializeComponent();
            Title = filesEntry == null ? DisplayString.AddFolderPath : DisplayString.EditDwwRecord;

            if (filesEntry != null)
            {
                TextBoxFolder.Text = filesEntry.Folder;
                CheckBoxInclude.IsChecked = filesEntry.HasIncludes;
                TextBoxIncludes.Text = string.Join("; ", filesEntry.Includes);
                CheckBoxExclude.IsChecked = filesEntry.HasExcludes;
                TextBoxExcludes.Text = string.Join("; ", filesEntry.Excludes);
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
