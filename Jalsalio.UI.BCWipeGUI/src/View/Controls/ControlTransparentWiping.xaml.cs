/*
 * Sets up the transparent wiping panel by localizing its labels and keeping the exceptions
 * sub-control bound to this control's DataContext. It also handles the log-file, log-viewer, help
 * and scheme-editor buttons. Choosing a wiping scheme depends on _isComboUserTriggered. A left
 * mouse press or an Up/Down key release on the combo box sets the flag. The next SelectionChanged
 * that adds an item clears it and runs the demo-licence check. Only then is the choice written to
 * Recent and pushed to the binding source. A rejected choice restores the previously selected
 * item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Reflection;

using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.Windows;
using Microsoft.Win32;

using Jalsalio.UI.Shared.DllExports;
using System.Threading;
using System.Windows.Input;
using System.Windows.Interop;
using CheckBox = System.Windows.Controls.CheckBox;

namespace Jalsalio.UI.BCWipeGUI.View.Controls
{
	public partial class ControlTransparentWiping : UserControl, IValidated
	{
		private const string LogViewerFileName = "logview.exe";

		public Recent Recent { get; private set; }
		public TransparentWipingViewModel ViewModel => Logger.Instance.Try(() => this.DataContext) as TransparentWipingViewModel;
		/// <summary>
		/// Resolved from the container on every access rather than cached.
		/// </summary>
		public MainViewModel MainViewModel => SimpleIoc.Default.GetInstance<MainViewModel>();
		private DisplayString DisplayString { get; } = SimpleIoc.Default.GetInstance<DisplayString>();

		/// <summary>
		/// Set only by mouse, key or text input on the combo box, and cleared by the next selection
		/// that adds an item. Programmatic selection changes therefore skip the demo check and leave
		/// Recent untouched.
		/// </summary>
		private bool _isComboUserTriggered = false;

		public ControlTransparentWiping()                               
		{
			Recent = SimpleIoc.Default.GetInstance<Recent>();
			InitializeComponent();

			// Rebinds the exceptions control whenever a new DataContext arrives, so it never keeps
			// showing the previous context's data.
			this.DataContextChanged += TransparentWipingControl_DataContextChanged;
			TextBlockHint.Text = String.Format(DisplayString.HintTransparentWipingExceptions, Environment.NewLine);
			TextBlockWarningTransparentWiping.Text = DisplayString.WarningTransparentWipingRestart;
			CheckBoxPaused.Content = DisplayString.Paused;
			CheckBoxVerifyLastPass.Content = DisplayString.VerifyTheLastPath;
			ExpanderExceptions.Header = DisplayString.Exceptions;
			CheckBoxWriteLog.Content = DisplayString.WriteLog;
			CheckBoxShowInTray.Content = DisplayString.ShowIconInSystemTray;
			TextBlockHintTransparentWiping.Text = DisplayString.HintTransparentWiping;
			ButtonTransparentWipingReadMore.Content = DisplayString.ReadMore;
			ButtonEditWipingScheme.Content = DisplayString.EditScheme;
			ButtonViewLog.Content = DisplayString.ViewLog;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			// OnRender runs on every render pass, so the exceptions control is rebound and its
			// count refreshed each time the panel is drawn.
			ControlTWExceptions.DataBind();
			ControlTWExceptions.RefreshExceptionsCount();
		}

		private void TransparentWipingControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ControlTWExceptions.DataBind();
		}

		public bool Validate(bool silent = false)
		{
			var item = ComboBoxWipingScheme.SelectedItem as WipingSchemeEntry;
			if (item == null || string.IsNullOrEmpty(item.Name))
			{
				return false;
			}
			return true;
		}

		private void ExpanderExceptions_Expanded(object sender, RoutedEventArgs e)
		{
		}

		private void HelpPopupExceptions_LostFocus(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			// This toggles the expander rather than collapsing it, so losing focus closes an open
			// section but opens a closed one.
			ExpanderExceptions.IsExpanded = !ExpanderExceptions.IsExpanded;
		}

		private void CheckBoxWriteLog_Click(object sender, RoutedEventArgs e)
		{
			var checkBox = (sender as CheckBox);
			// A null (indeterminate) IsChecked counts as unchecked.
			var isChecked = checkBox.IsChecked.HasValue && checkBox.IsChecked.Value;
			MainViewModel mainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
			if (isChecked)
			{
				var d = new OpenFileDialog();
				d.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				d.AddExtension = true;
				d.Multiselect = false;
				// With CheckFileExists off, the user can name a log file that does not exist yet.
				d.CheckFileExists = false;
				var result = d.ShowDialog();
				if (result.HasValue && result.Value == true)
				{
					ViewModel.LogFilePath = d.FileName;
					ViewModel.RaisePropertyChanged("LogFilePath");
					ViewModel.IsViewLogEnabled = true;
					ViewModel.WriteLog = true;
				}
				else
				{
					// Cancelling the dialog only reverts the check box. LogFilePath and WriteLog
					// keep their previous values.
					checkBox.IsChecked = false;
				}
			}
			else
			{
				// If a log path is already stored, View Log stays enabled so an existing log can
				// still be opened. WriteLog is switched off in either case.
				if (String.IsNullOrEmpty(ViewModel.LogFilePath))
				{
					checkBox.IsChecked = false;
					ViewModel.IsViewLogEnabled = false;
				}
				ViewModel.WriteLog = false;
			}
			// Both branches set these properties directly, so change notifications are raised here
			// once, after either branch.
			ViewModel.RaisePropertyChanged("IsViewLogEnabled");
			ViewModel.RaisePropertyChanged("WriteLog");

			return;
		}

		private void ButtonViewLog_Click(object sender, RoutedEventArgs e)
		{
			// The log viewer is expected in the same folder as the executing assembly.
			var logViewerPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), LogViewerFileName);
			if (File.Exists(logViewerPath))
			{
				// Each path is wrapped in quotes so that spaces do not split it into several
				// arguments.
				Logger.Instance.Try(() =>
					Jalsalio.UI.Utils.PathUtils.ExecuteCommandLine(String.Format("\"{0}\" \"{1}\"", logViewerPath, ViewModel.LogFilePath), ""));
			}
			else
			{
				MessageBox.Show(String.Format(DisplayString.WarningFileNotExists, logViewerPath), MessageBoxImage.Error);
			}
		}
		private void ButtonTransparentWipingReadMore_Click(object sender, RoutedEventArgs e)
		{
			Logger.Instance.Try(() =>
			{
				HelpUtils.ShowHtmlHelp(HelpUtils.HelpFile.BCWipe, HelpUtils.HelpTopic.TransparentWiping);
			},
			ex =>
			{
				if (ex is FileNotFoundException)
				{
					MessageBox.Show(DisplayString.ErrorHelpFileNotFound, MessageBoxImage.Error);
				}
				// The handler returns true for every exception, but only FileNotFoundException
				// shows a message.
				return true;
			});
		}

		public void DataBind()
		{
			// The combo text comes from MainViewModel's TransparentWipingViewModel, not from this
			// control's DataContext.
			ComboBoxWipingScheme.Text = MainViewModel.TransparentWipingViewModel.WipingSchemeName;
			ControlTWExceptions.DataContext = this.DataContext;
			ControlTWExceptions.DataBind();
			ControlTWExceptions.Initialize();
		}

		public void DataBindToSource()
		{
			ControlTWExceptions.DataBindToSource();
		}

		// Validation
		public void ShowWarning()
		{
		}

		public void HideWarning()
		{
		}

		private void ButtonEditWipingScheme_Click(object sender, RoutedEventArgs e)
		{
			// The current scheme name and its length are passed to the editor. A non-zero returned
			// pointer sets result.
			bool result = Jalsalio.UI.Windows.Utils.InvokeDllFunction("Shared//BCWipe.dll", () => Jalsalio.UI.Shared.DllExports.BCWipe.EditSchemeT(
											new WindowInteropHelper(Window.GetWindow(this)).Handle,
											ViewModel.WipingSchemeName,
											ViewModel.WipingSchemeName.Length),
										DisplayString.ErrorShowingWipingSchemeEditorDialog) is IntPtr schemeName && schemeName != IntPtr.Zero;

			// Wait until file finish modyfing
			Thread.Sleep(500);

			// Request BCWipe for the latest wiping schemes from BCWipe
			MainViewModel.RequestWipingSchemes();
		}

		private void ComboBoxWipingScheme_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if ((e.AddedItems.Count > 0) && _isComboUserTriggered == true)
			{
				_isComboUserTriggered = false;
				// The check applies only when IsJcmManaged is false and LicenseIsDemo is true. For
				// example, on a demo licence, picking a scheme whose Value is rejected by
				// IsDemoWipingScheme opens DemoDialog.
				if (!MainViewModel.IsJcmManaged && MainViewModel.LicenseIsDemo && !TaskSetOptionsViewModel.IsDemoWipingScheme((string)(e.AddedItems[0] as WipingSchemeEntry).Value))
				{
					// Not allowed
					var d = new DemoDialog(DisplayString.ErrorDemoWipingSchemes);
					d.ShowDialog();
					if (e.RemovedItems.Count > 0)
					{
						// Restoring the old item raises SelectionChanged again. The flag is
						// already cleared by then, so that second pass neither rechecks nor
						// updates the source.
						ComboBoxWipingScheme.SelectedItem = e.RemovedItems[0];
					}
				}
				else
				{
					// Set default wiping scheme for file wiping
					Recent.WipingSchemeName = ((WipingSchemeEntry)e.AddedItems[0]).DisplayValue;
					// The scheme binding writes back only here, once the choice has passed the demo check.
					ComboBoxWipingScheme.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedValueProperty)?.UpdateSource();
				}
			}
		}

		private void ComboBoxWipingScheme_PreviewMouseLeftButtonDown(object sender, EventArgs e)
		{
			_isComboUserTriggered = true;
		}


		private void ComboBoxWipingScheme_KeyUp(object sender, KeyEventArgs e)
		{
			// Monitor keyboard navigation of the combobox
			if (e.Key == Key.Up || e.Key == Key.Down)
			{
				// Only Up and Down set the flag here, while other keys leave it unchanged.
				_isComboUserTriggered = true;
			}
		}
	}
}
