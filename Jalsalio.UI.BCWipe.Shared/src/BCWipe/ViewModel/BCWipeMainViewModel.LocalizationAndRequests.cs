using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.WPF.Application;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Timer = System.Timers.Timer;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
	public partial class BCWipeMainViewModel : BaseMainViewModel, IViewModel
	{
		#region Localization
		/// <summary>
		/// Applies localization defined (i.e. selected) by user.
		/// The Translations folder name is read from registry. Translations files are stored inside the
		/// language specific subfolders (e.g. BCWipe\Translations\de, BCWipe\Translations\ko).
		/// Note that manually defined locatlization via menu yields in registry already having defined Translations path.		 
		/// </summary>
		public void ApplyLocalDefinedLocalization()
		{
			// The caller's UI culture is captured here so that the finally block puts it back on
			// every exit path, including the early return.
			CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
			try
			{
				// The value is discarded; the property is read only to find out whether the
				// translations folder exists. A DirectoryNotFoundException selects the "no
				// localization" entry instead.
				_ = BCWipeSoftware.DirectoryPathAppTranslations;
			}
			catch (DirectoryNotFoundException e)
			{
				DebugLogger.Instance.Log(e);

				CurrentLocalization = Localizations.FirstOrDefault(entry => entry.Path == "NO_LOCALIZATION");
				AppSettingsViewModel?.RaisePropertyChanged("IsLocalized");

				return;
			}
			finally
			{
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(cultureInfo);
			}

			string translationFolderName = null;
			// The culture is captured again because each try block restores it on its own.
			cultureInfo = Thread.CurrentThread.CurrentUICulture;
			try
			{
				//Default;
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

				try
				{
					// This read runs with the default UI culture, which was set just above.
					translationFolderName = BCWipeRegistry.ReadTranslationDirPath(BCWipeSoftware.Bundle);
				}
				catch (SystemException ex)
				{
					DebugLogger.Instance.Log(ex);
				}

				// A missing or empty registry value means no translation was selected, so the list
				// falls back to the "no localization" entry.
				if (string.IsNullOrEmpty(translationFolderName))
				{
					CurrentLocalization = Localizations.FirstOrDefault(entry => entry.Path == "NO_LOCALIZATION");
					AppSettingsViewModel?.RaisePropertyChanged("IsLocalized");

					return;
				}
			}
			catch (ArgumentException)
			{
				DebugLogger.Instance.Log("Registry key Software\\Jalsalio\\BCWipe value TranslationFolder does not exist - considering translations folder cannot be read");
				return;
			}
			catch (Exception ex)
			{
				DebugLogger.Instance.Log(ex);
				return;
			}
			finally
			{
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(cultureInfo);
			}

			cultureInfo = Thread.CurrentThread.CurrentUICulture;
			try
			{
				// ApplyLocalization catches most failures itself and shows its own messages. Only
				// FileNotFoundException and MissingMemberException can reach these handlers.
				ApplyLocalization(translationFolderName);
			}
			catch (FileNotFoundException ex)
			{
				DebugLogger.Instance.Log(ex);
				RaiseViewMessageNeededError("Error applying current selected localization.\n\nThe software is not properly installed.");
			}
			catch (MissingMemberException ex)
			{
				DebugLogger.Instance.Log(ex);
				RaiseViewMessageNeededWarning("Error applying current selected localization.\n\nThe software is not properly installed. Make sure you use the most recent software version provided.");
			}
            finally
			{
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(cultureInfo);
			}
		}

		/// <summary>
		/// Applies localization defined by JCM for client computer network.
		/// </summary>
		public void ApplyJcmDefinedLocalization()
		{
			string currentAssemblyDirectoryPath = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location);
			string directoryPathInstallationJcmData = BCWipeSoftware.DirectoryInfoEnterpriseShared.FullName;

			if (Directory.Exists(directoryPathInstallationJcmData))
			{
				string clientFileContent = null;
				CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
				try
				{
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

                    // client.ini is read with the default UI culture. An IOException is logged and
                    // rethrown, so a folder that exists but cannot be read goes to the caller
                    // rather than falling back to English.
                    using (StreamReader reader = new StreamReader(System.IO.Path.Combine(directoryPathInstallationJcmData, "client.ini")))
					{
						clientFileContent = reader.ReadToEnd();
					}
				}
				catch (IOException e)
				{
					DebugLogger.Instance.Log(e);
					throw;
				}
				finally
				{
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(cultureInfo);
				}

				bool clientSectionFound = false;
				const string sectionStart = "[";
				const string languageProperty = "Language";
				string language = null;
				if (!string.IsNullOrEmpty(clientFileContent))
				{
					// Splitting on '\n' leaves a trailing '\r' on lines from CRLF files. The Trim
					// on the extracted value removes it. For example, "Language = de\r" gives
					// "de".
					foreach (string line in clientFileContent.Split('\n'))
					{
						if (line.Contains("[Client]"))
						{
							clientSectionFound = true;
							continue;
						}

						if (clientSectionFound)
						{
							// Once [Client] has been seen, any line containing '[' ends the
							// section, even if the '[' is inside a value.
							if (line.Contains(sectionStart))
							{
								break;
							}

							// This is a substring match, so the first line in the section that
							// contains "Language" anywhere decides the language. Later lines are
							// not examined.
							if (line.Contains(languageProperty))
							{
								//line contains: Language = esp\n
								//Extract value after equal sign
								language = line.Substring(line.IndexOf(languageProperty) + languageProperty.Length).Trim(' ', '=', '\r');
								// "en" returns without logging, because the built-in strings are
								// used for English.
								if (language == "en")
								{
									return;
								}

								//Loop through dictionary of JCM languages BCWipe software supports
								foreach (var jcmLocBd in BCWipeSoftware.JcmLocalizationDirs)
								{
									// This is also a substring match against each key. When
									// several keys occur in the value, the order in which
									// JcmLocalizationDirs is enumerated decides which one wins.
									if (language.Contains(jcmLocBd.Key))
									{
										ApplyLocalization(jcmLocBd.Value);
										// The key is kept so that UpdateLocalizationEntriesList
										// can reselect this entry when the list is rebuilt.
										_selectedLocalizationKey = jcmLocBd.Key;

										return;
									}
									//Else look for next language
								}

							    //No language translation exists for language described by JCM

								break;
							}
						}
						//Else continue looking for valid ini section
					}

					// A non-null language here means a Language line was found but no installed
					// translation matched it.
					if (language != null)
					{
						DebugLogger.Instance.Log("Client installation does not contain localization files for JCM defined language: '" + language + "'");
						return;
					}
					//Else JCM does not describe language
				}
				//Else could not read client ini
			}

			DebugLogger.Instance.Log("JCM does not specify client localization language - using English");

		}

		/// <summary>
		/// Apply localization from the localizationDir defined in this application.
		/// </summary>
		/// <param name="localizationDirName">Name of the directory (e.g. de, es, cs_cz) in localization parent directory set in Software class.</param>
		public void ApplyLocalization(string localizationDirName)
		{
			// Defaults are restored first, so strings missing from the new file show the built-in
			// text rather than the previously applied translation.
			StringLocalizer.RestoreDefault(DisplayString);
			if (!string.IsNullOrEmpty(localizationDirName))
			{
				string localizationFilePath = null;
				try
				{
					localizationFilePath = BCWipeSoftware.GetLocalizationFilePath(localizationDirName);
				}
				catch (FileNotFoundException e)
				{
					DebugLogger.Instance.Log(e);
					RaiseViewMessageNeededWarning("Error applying selected localization. Localization file does not exist.");
					return;
				}
				// The default help file name is set before loading, so the default stays in place
				// if loading fails part way.
				HelpUtils.MainAppHelpFileName = "BCWipe.chm";

				Dictionary newLocalizationDictionary = null;
				try
				{
					newLocalizationDictionary = StringLocalizer.LoadLocalizationFile(localizationFilePath);

					//Following function overrides possibly necessary, shared library defined strings.
					BCWipeSharedSoftware.LoadLocalizationTranslation(newLocalizationDictionary);

					// The shared-library strings are merged into the dictionary before it is
					// applied, so they are included in this pass.
					StringLocalizer.LocalizeUsingLoadedDictionary(DisplayString, newLocalizationDictionary);
					//Also take record of file version etc.
					StringLocalizer.ReadLocalizationProperties(DisplayString, localizationFilePath);

					HelpUtils.MainAppHelpFileName = DisplayString.HelpFile;

					// Entries are matched by full file path. If no entry matches,
					// CurrentLocalization becomes null.
					CurrentLocalization = Localizations.FirstOrDefault(entry => entry.Path == localizationFilePath);
				}
				catch (SoftwareException ex)
				{
					DebugLogger.Instance.Log(ex);
					RaiseViewMessageNeededError("Error applying current selected localization.\n\nThe software is not properly installed.");
				}
				catch (TargetInvocationException ex)
				{
					DebugLogger.Instance.Log(ex);
					RaiseViewMessageNeededError("Error applying selected localization.");
				}
				catch (Exception ex)
				{
					DebugLogger.Instance.Log(ex);
					RaiseViewMessageNeededError("Error applying selected localization.");
				}
				finally
				{
					// The finally block resets the loaded dictionary on both success and failure,
					// after its strings have been copied into DisplayString.
					if (newLocalizationDictionary != null)
					{
						StringLocalizer.ResetLocalizationDictionary(newLocalizationDictionary);
					}
				}
			}
			else
			{
				CurrentLocalization = Localizations.FirstOrDefault(entry => entry.Path == "NO_LOCALIZATION");
			}
			
			// These notifications are raised for both branches, so bindings refresh even when
			// localization fails or is cleared.
			RaisePropertyChanged("DisplayString");
			RaisePropertyChanged("SelectedLocalization");
			RaisePropertyChanged("SelectedLocalization.Value");

			AppSettingsViewModel?.RaisePropertyChanged("IsLocalized");
			RaisePropertyChanged("AppSettingsViewModel");
		}

		/// <summary>
		/// Updates collection of localization entries.
		/// </summary>
		/// <returns>True if all localization files could be loaded correctly otherwise false.</returns>
		public bool UpdateLocalizationEntriesList()
		{
			// The list is rebuilt from scratch. The first entry is always the "no localization"
			// entry, even when the method returns false.
			Localizations.Clear();
			Localizations.Add(new LocalizationListEntry() { Name = NoLocalizationDisplayName });
			RaisePropertyChanged("Localizations");

			DirectoryInfo directoryInfo = null;
			try
			{
				directoryInfo = BCWipeSoftware.DirectoryPathAppTranslations;
			}
			catch (DirectoryNotFoundException ex)
			{
				DebugLogger.Instance.Log(ex);
				// Returning false leaves only the "no localization" entry in the list.
				return false; //No exception raised. If language folder somehow does not exist, message will be shown when language is being set
			}

			bool existenceSuccess = true;
			bool success = true;
			foreach (DirectoryInfo dirInfo in directoryInfo.EnumerateDirectories())
			{
				try
				{
					// The flag is cleared for each folder and set again only after that folder's
					// entry has been added. Any caught exception therefore makes the method return
					// false, while the remaining folders are still processed.
					existenceSuccess = false;
					string localizationFilePath = BCWipeSoftware.GetLocalizationFilePath(dirInfo.Name);
					
					DisplayString localizationDisplayString = new DisplayString();
					StringLocalizer.ReadLocalizationProperties(localizationDisplayString, localizationFilePath);

					var localizationEntry = new LocalizationListEntry(localizationFilePath)
					{
						Name = localizationDisplayString.ToString(),
						TranslatingDate = localizationDisplayString.TranslatingDate,
						TranslatorEmail = localizationDisplayString.TranslatorEmail,
						TranslatorName = localizationDisplayString.TranslatorName,
						TranslatorWebPage = localizationDisplayString.TranslatorWeb
					};

					Localizations.Add(localizationEntry);

					existenceSuccess = true;
				}
				catch (FileNotFoundException e)
				{
					DebugLogger.Instance.Log(e);
					//No exception raised. Non-existent translations folder or file name contains invalid characters is ignored.
				}
				catch (IOException e)
				{
					DebugLogger.Instance.Log(e);
				}
				catch (MissingMemberException ex)
				{
					DebugLogger.Instance.Log(ex);
				}
				catch (InvalidOperationException ex)
				{
					//Thrown if language file does not contain language node
					DebugLogger.Instance.Log(ex);
				}
				catch (Exception ex)
				{
					DebugLogger.Instance.Log(ex);
				}

				if (!existenceSuccess)
				{
					success = false;
				}
			}

			// Reselection is by the stored key. If nothing matches, the "no localization" entry is
			// selected.
			CurrentLocalization = Localizations.FirstOrDefault(entry => (string)entry.Value == _selectedLocalizationKey);
			if (CurrentLocalization == null)
			{
				CurrentLocalization = Localizations.FirstOrDefault(entry => entry.Path == "NO_LOCALIZATION");
			}

			RaisePropertyChanged("Localizations");
			RaisePropertyChanged("SelectedLocalization");

			return success;
		}
		
		/// <summary>
		/// Saves path of the localization currently selected to registry.
		/// </summary>
		/// <param name="path">Directory path of the currently selected localization.</param>
		public void TrySaveSelectedLocalizationPathToRegistry(string path)
		{
			// A failed registry write is logged and shown to the user as a save error; no
			// exception leaves this method.
			DebugLogger.Instance.Try(() =>
									  {
										  BCWipeRegistry.WriteTranslationDirPath(BCWipeSoftware.Bundle, path);
									  },
									  ex =>
									  {
										  DebugLogger.Instance.Log("Failed to save selected localization.\n" + ex);
										  RaiseViewActionNeeded(new ViewActionEventArgs(new ViewMessage(string.Format(
												  DisplayString.ErrorActionCouldNotBeProcessed,
												  DisplayString.Save), ViewMessage.MessageKind.Error),
											  ViewBehavior.ShowMessage));

										  return false;
									  });
		}
		#endregion

		/// <summary>
		/// Function is invoked in case of custom timer time-out occurence.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _periodicalTasksTimer_Elapsed(Object sender, ElapsedEventArgs e)
		{
		}

		/// <summary>
		/// Function invoked in case of data refresh time-out.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			DebugLogger.Instance.Log("Data refresh timeout elapsed");

			// In notification mode the application exits when its main window is missing or
			// hidden. The check is queued at ApplicationIdle priority, so it runs after pending UI
			// work.
			var app = System.Windows.Application.Current as UIApp;
			if (app != null && app.Type == ApplicationType.NotificationMode)
			{
				//If notification mode and main app window is not visible close application.
				System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
					new Action(() => {
						if (app.MainWindow == null || !app.MainWindow.IsVisible)
						{
							DebugLogger.Instance.Log("Main window is null or invisible");
							app.ExitApp(0);
						}

					}));
			}

			//This Action is quite time demanding but dialog box should be already open and model population
			//should be not necessary since model is always refreshed before this refresh interval.
			new System.Threading.Tasks.Task(() =>
			{
				// Application.Current can be null during shutdown; in that case the update is
				// skipped.
				System.Windows.Application.Current?.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
				{
					UpdateViewModelsNotification();
				}));

				// These notifications are raised from the background task, not from the
				// dispatcher.
				RaisePropertyChanged("NotificationViewModels");
				RaisePropertyChanged("IsAnyNotificationUnread");
			}).Start();

			//DO NOT PUT ANY CODE BELOW
			//Due to stop avoid exceptions in this Task when application is closed etc.
		}

		#region Model
		protected override BaseModel BaseModel { get; set; }

		public TaskManagerServiceModel Model
		{
			get
			{
				// The cast throws InvalidCastException if BaseModel holds any other BaseModel
				// type.
				return (TaskManagerServiceModel)BaseModel;
			}
			private set
			{
				BaseModel = value;
			}
		}

		public bool IsServiceModelAlreadyInUse { get; set; }

		/// <summary>
		/// The receive mechanism decides which "on" event is sent; Undefined and unknown values
		/// fall back to the status log.
		/// </summary>
		private void BeginServiceModelSession(bool isCritical = false)
		{
			switch (_serviceDataReceiveMechanism)
			{
				case TaskManagerServiceModel.DataReceiveMechanism.PrivacyGuard:
					Model.SendEventPrivacyGuardModeOn(ViewModelId, isCritical);
					break;
				case TaskManagerServiceModel.DataReceiveMechanism.UtilityApp:
					Model.SendEventNotificationModeOn(ViewModelId, isCritical);
					break;
				case TaskManagerServiceModel.DataReceiveMechanism.Undefined:
				default:
					Model.SendEventStatusLogOn(ViewModelId, isCritical);
					break;
			}

			LastServiceModelSessionBeginRequestTime = DateTime.Now;
		}
		private void EndServiceModelSession(long? sessionId = null)
		{
			switch (_serviceDataReceiveMechanism)
			{
				case TaskManagerServiceModel.DataReceiveMechanism.PrivacyGuard:
					Model.SendEventPrivacyGuardModeOff(ViewModelId);
					break;
				case TaskManagerServiceModel.DataReceiveMechanism.UtilityApp:
					Model.SendEventNotificationModeOff(ViewModelId);
					break;
				case TaskManagerServiceModel.DataReceiveMechanism.Undefined:
				default:
					Model.SendEventStatusLogOff(ViewModelId, -1);
					break;
			}

			// This gives a fixed 100 ms pause after the "off" event before the caller continues.
			Thread.Sleep(100);
		}
		public virtual bool InitializeModel(bool isForReading = true, bool isTracked = true)
		{
			Exception modelException = null;
			DebugLogger.Instance.Try(() =>
			{
				Model = new TaskManagerServiceModel(_serviceDataReceiveMechanism, isTracked, isForReading);
			}, ex =>
			{
				// Only an IOException marks the model as in use and is rethrown below. Any other
				// exception is swallowed, and Model keeps its previous value.
				if (ex is IOException)
				{
					//Only one client ss allowed for now
					IsServiceModelAlreadyInUse = true;
					modelException = ex;
				}

				return true;
			});

			if (modelException != null)
			{
				// The exception is rethrown outside Try so that the caller sees it.
				throw modelException;
			}
			
			if (Model == null)
			{
				return false;
			}
			// Handlers are attached only after a model has been created. Each successful call
			// attaches them to the newly created model.
			Model.PipeWorkerError += ServiceModel_PipeWorkerError;
			Model.PacketReceived += ServiceModel_PacketReceived;
			Model.NonWorkingState += ServiceModel_NonWorkingState;
			
			return true;
		}

		public string OperationInProgress
		{
			get
			{
				// An empty string is returned when no request is being tracked.
				if (Model.RequestTracker.LastRequest != null)
				{
					return GetOperationString(Model.RequestTracker.LastRequest.Info);
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Requests notifications from service and in case of new data received visualizes computer state.
		/// </summary>
		/// <param name="isCritical">True if entire view model is critical otherwise false.</param>
		public void RequestComputerStateWithPreview(bool isCritical = false)
		{
			CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
			try
			{
				//For proper reading from service localized strings
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

				//For OperationInProgress
				_isPreviewComputerStateExpected = true;
				// The combination preview = true, state-only = false marks a full computer-state
				// request with visualization.
				_isComputerStateOnlyExpected = false;
				//For IsComputerLoaded
				IsComputerStateLoaded = false;
				RaisePropertyChanged("IsComputerStateLoaded");
				//For Event logging
				BeginServiceModelSession(isCritical);
				//For preview user data
				IsComputerStateVisualDataUpdatingInProgress = true;
				AppSettingsViewModel.IsReady = false;
				AppSettingsViewModel?.RaisePropertyChanged("IsReady");
			}
			catch (Exception ex)
			{
				DebugLogger.Instance.Log(ex);
				// This is an exact type check, so subclasses of SoftwareException do not show the
				// message box.
				if (ex.GetType() == typeof(SoftwareException))
				{
					MessageBox.Show("BCWipe software error.", DisplayString.BCWipe,
									MessageBoxButton.OK, MessageBoxImage.Hand);
				}

				// A failure in a critical view model ends the application.
				if (isCritical)
				{
					(System.Windows.Application.Current as UIApp).ExitApp(0);
				}

			}
			finally
			{
				// These notifications are raised even after a failure, so bindings show the reset
				// state.
				RaisePropertyChanged("OperationInProgress");
				RaisePropertyChanged("IsComputerStateLoaded");
				RaisePropertyChanged("IsSsdManagerAvailable");
				RaisePropertyChanged("IsTransparentWipingAvailable");
				RaisePropertyChanged("IsSwapFileEncryptionAvailable");
				RaisePropertyChanged("IsWipingSchemeListAvailable");

				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(cultureInfo);
			}
		}

		/// <summary>
		/// Requests data refresh from service but no computer state visualization.
		/// </summary>
		public void RefreshComputerStateOnly()
		{
			CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
			try
			{
				//For proper reading from service localized strings
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

				//For OperationInProgress
				_isComputerStateOnlyExpected = true;
				// The combination state-only = true, preview = false requests data without
				// visualization.
				_isPreviewComputerStateExpected = false;
				//For IsComputerLoaded
				IsComputerStateLoaded = false;
				RaisePropertyChanged("IsComputerStateLoaded");
				//For Event logging
				BeginServiceModelSession(false);
				//For preview user data
				IsComputerStateVisualDataUpdatingInProgress = true;
			}
			catch (Exception ex)
			{
				DebugLogger.Instance.Log(ex);
			}
			finally
			{
				RaisePropertyChanged("OperationInProgress");

				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(cultureInfo);
			}
		}

		/// <summary>
		/// Requests data refresh from service and in case of new data received visualizes computer state.
		/// </summary>
		public void RefreshComputerStateOnlyWithPreview()
		{
			CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
			try
			{
				//For proper reading from service localized strings
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

				// The current service session is ended before a new one begins.
				EndServiceModelSession();

				//For OperationInProgress
				_isComputerStateOnlyExpected = true;
				// Setting both flags requests state-only data that is also visualized.
				_isPreviewComputerStateExpected = true;
				//For IsComputerLoaded
				IsComputerStateLoaded = false;
				RaisePropertyChanged("IsComputerStateLoaded");
				//For Event logging
				BeginServiceModelSession(false);
				//For preview user data
				IsComputerStateVisualDataUpdatingInProgress = true;
			}
			catch (Exception ex)
			{
				DebugLogger.Instance.Log(ex);
			}
			finally
			{
				RaisePropertyChanged("IsComputerStateVisualDataUpdatingInProgress");
				RaisePropertyChanged("OperationInProgress");

				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(cultureInfo);
			}
		}

		/// <summary>
		/// Requests drive wiping schemes from service if last request is not preceding certain period of time.
		/// </summary>
		/// <returns>True value if request was submitted otherwise false.</returns>
		public bool RequestWipingSchemesIfNotTooFrequent()
		{
			// Requests are throttled to one per 10 seconds. For example, a call 4 s after a
			// successful send returns false without sending.
			if ((DateTime.Now - _lastWipingSchemesRequestTime).TotalMilliseconds > 10000)
			{
				if (TransparentWipingViewModel != null)
				{
					TransparentWipingViewModel.IsReady = false;
					TransparentWipingViewModel?.RaisePropertyChanged("IsReady");
				}

				CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;

				try
				{
					//Default;
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
					Model.SendRequestWipingSchemes(ViewModelId);

					// The timestamp is updated only after the send succeeds, so a failed send does
					// not start the throttle.
					_lastWipingSchemesRequestTime = DateTime.Now;
				}
				catch (Exception ex)
				{
					DebugLogger.Instance.Log(ex);
					// The error is logged and rethrown. The UI culture is still restored and
					// OperationInProgress is still raised.
					throw;
				}
				finally
				{
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(cultureInfo);
					RaisePropertyChanged("OperationInProgress");
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Requests system application settings on a background task.
		/// </summary>
		public void StartRequestAppSettingsSystem()
		{
			// This runs fire-and-forget on a background task; errors are handled inside
			// RequestAppSettingsSystem.
			new System.Threading.Tasks.Task(() => { RequestAppSettingsSystem(); }).Start();
		}

		/// <summary>
		/// Requests system application settings.
		/// </summary>
		public void RequestAppSettingsSystem()
		{

			DebugLogger.Instance.Try(() =>
									  {
										  Model.SendEventAppSettingsSystemGet(ViewModelId);
										  // The system settings are cleared after the request is
										  // sent.
										  Model.AppSettingsSystem = null;
									  },
									  null,
									  () =>
									  {
										  RaisePropertyChanged("OperationInProgress");
									  });
		}

		/// <summary>
		/// Requests users application settings on a background task.
		/// </summary>
		public void StartRequestAppSettingsUser()
		{
			new System.Threading.Tasks.Task(() => { RequestAppSettingsUser(); }).Start();
		}

		/// <summary>
		/// Requests users application settings.
		/// </summary>
		public void RequestAppSettingsUser()
		{
			if (AppSettingsViewModel != null)
			{
				AppSettingsViewModel.IsReady = false;
				AppSettingsViewModel?.RaisePropertyChanged("IsReady");
			}

			if (SsdManagerViewModel != null)
			{
				SsdManagerViewModel.IsReady = false;
				SsdManagerViewModel?.RaisePropertyChanged("IsReady");
			}

			IsWipingSchemeListAvailable = false;
			RaisePropertyChanged("IsWipingSchemeListAvailable");

			DebugLogger.Instance.Try(() =>
									  {
										  Model.SendEventAppSettingsUserGet(ViewModelId);
										  // A placeholder system-settings object is created if
										  // none has been received yet.
										  if (Model.AppSettingsSystem == null)
										  {
											  Model.AppSettingsSystem = new AppSettings();
										  }
										  // The user settings are cleared after the request is
										  // sent.
										  Model.AppSettingsUser = null;
									  },
									  null,
									  () =>
									  {
										  RaisePropertyChanged("OperationInProgress");
									  });
		}

		/// <summary>
		/// Terminates status log.
		/// </summary>
		public void TerminateStatusLog()
		{
			if (StartupBehaviour == Enums.StartupBehaviour.OpenView &&
				StartupView == Enums.ApplicationView.TransparentWiping)
			{
				var session = Model.ComputerState.LocalUser;
				// Only the first transparent-wiping task set is used.
				TaskSet[] tasks = session.GetTaskSets(BCWipe.Model.DAL.Tasks.Task.TaskType.TransparentWiping);
				if (tasks != null && tasks.Length > 0)
				{
					tasks[0].GetTask(BCWipe.Model.DAL.Tasks.Task.TaskType.TransparentWiping);
					DebugLogger.Instance.Try(() =>
					{
						EndServiceModelSession(tasks[0].Id);
					},
						null,
						() =>
						{
							RaisePropertyChanged("OperationInProgress");
						});
					return;
				}
			}
			else
			{
				DebugLogger.Instance.Try(() =>
										  {
											  EndServiceModelSession();
										  },
										  null,
										  () =>
										  {
											  RaisePropertyChanged("OperationInProgress");
										  });
			}
			// The pause runs after the else branch, and when no task set is found. It is skipped
			// on the early return.
			Thread.Sleep(100);
		}
		#endregion
	}
}
