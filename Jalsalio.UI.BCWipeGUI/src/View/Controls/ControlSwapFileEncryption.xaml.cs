/*
 * Fills the swap-file encryption panel's texts from the DisplayString instance held in the
 * SimpleIoc container and opens the matching help topic on request. It reports the panel as valid
 * only when the algorithm combo box has a selected entry with a non-empty name.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;

using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.Windows;
using Jalsalio.UI.BCWipeGUI;

namespace Jalsalio.UI.BCWipeGUI.View.Controls
{
	/// <summary>
	/// Interaction logic for ControlSwapFileEncryption.xaml
	/// </summary>
	public partial class ControlSwapFileEncryption : UserControl, IValidated
	{
		/// <summary>
		/// ViewModel is read from DataContext on every access. The as-cast yields null when that
		/// result is not a SwapFileEncryptionViewModel.
		/// </summary>
		public SwapFileEncryptionViewModel ViewModel => Logger.Instance.Try(() => this.DataContext) as SwapFileEncryptionViewModel;
		private DisplayString DisplayString { get; set; } = SimpleIoc.Default.GetInstance<DisplayString>();

		public ControlSwapFileEncryption()
		{
			InitializeComponent();
			TextBlockWarningSwapFileEncryption.Text = DisplayString.WarningSwapFileEncryptionRestart;
			TextBlockHintSwapFileEncryption.Text = DisplayString.HintSwapFileEncryption;
			ButtonSwapFileEncryptionReadMore.Content = DisplayString.ReadMore;
			CheckBoxInitializeSwapByRandom.Content = DisplayString.RandomizeSwap;
		}

		private void ButtonSwapFileEncryptionReadMore_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				HelpUtils.ShowHtmlHelp(HelpUtils.HelpFile.BCWipe, HelpUtils.HelpTopic.SwapFileEncryption);
			}
			catch (FileNotFoundException)
			{
				// Only a missing help file is reported to the user. Any other exception from
				// ShowHtmlHelp propagates to the caller.
				MessageBox.Show(DisplayString.ErrorHelpFileNotFound, MessageBoxImage.Error);
			}
		}

		public bool Validate(bool silent = false)
		{
			var item = ComboBoxEncryptionAlgorithm.SelectedItem as EncryptionAlgorithmEntry;
			// An empty selection, an item of another type, or an entry whose Name is null or empty
			// all count as invalid.
			if (item == null || string.IsNullOrEmpty(item.Name))
			{
				return false;
			}
			return true;
		}
	}
}
