/*
 * Connects a privacy guard model to a WPF view: it builds the model, receives privacy state
 * objects from it on background tasks, and merges them into the bound PrivacyStateViewModel while
 * holding the UI lock and then the model lock, in that order. Saving goes the other way. The view
 * model is converted to model data and written through the model for the current user SID, then
 * the state is read back and compared with what was written. After that the recent state file is
 * updated and a registry trigger is cleared and set again. Localization reads a translation
 * directory from the registry and loads its dictionary into the shared DisplayString.
 * InitializeModel must succeed before any member that reads Model is used.
 */
using GalaSoft.MvvmLight.Messaging;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Windows;
using static Jalsalio.UI.Utils.Functions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Application = System.Windows.Application;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model;
using Jalsalio.UI.Utils.Exceptions;
using System.Windows;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Windows.Diagnostics;
using System.Security.Principal;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using System.Threading;
using Jalsalio.UI.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel
{
    /// <summary>
    /// The IViewModel members UpdateFrom, Clone, ApplyRecentValues and ViewModelId all throw
    /// NotSupportedException, so this class only fills the interface's shape for those.
    /// </summary>
    public class PrivacyGuardMainViewModel : BaseMainViewModel, IViewModel
    {
        /// <summary>
        /// Starts as a new instance rather than null, so PrivacyLevelPercent and the IsEmpty check
        /// in ProcessDalObject can read it before any state has arrived from the model.
        /// </summary>
        public PrivacyStateViewModel PrivacyStateViewModel { get; private set; } = new PrivacyStateViewModel();

        public int TimeoutSavePrivacyState { get { return 100; } }
        public const int TimeoutRequestPrivacyStateMs = 200;
        /// <summary>
        /// Starts true, and EndBCWipeSession sets it back to true on every exit path.
        /// </summary>
        private bool _isBCWipeUsable = true;

        public bool IsDevelopmentTime = false;

        public ViewBindables ViewBindables { get; set; }
        public DisplayString DisplayString { get; private set; }
        public Recent Recent { get; private set; }

        protected override BaseModel BaseModel { get; set; }
        /// <summary>
        /// Typed view over BaseModel: the getter casts, so it stays null until InitializeModel
        /// assigns a PrivacyGuardModel.
        /// </summary>
        public PrivacyGuardModel Model
        {
            get => (PrivacyGuardModel) BaseModel;
            private set => BaseModel = value;
        }

        public BCWipe.Model.TaskManagerServiceModel ServiceModel { get; set; }

        /// <summary>
        /// Reads Model.DalLock, so it needs InitializeModel to have set Model first.
        /// </summary>
        public bool IsModelDalLocked { get { return Multithreading.IsLocked(Model.DalLock); } }

        /// <summary>
        /// Filled by RestoreRecentPrivacyStateViewModel; ProcessDalObject compares the first
        /// received state against it to mark changed elements.
        /// </summary>
        public PrivacyStateViewModel StoredRecentPrivacyStateViewModel { get; private set; }

        /// <summary>
        /// Gets the privacy level percent
        /// </summary>
        public int PrivacyLevelPercent
        {
            get
            {
                // The result is truncated toward zero: 7 as-recommended out of 9 recommended gives
                // 700.0 / 9 = 77.7, returned as 77. A recommended count of zero or less returns 0
                // instead of dividing.
                if (PrivacyStateViewModel != null)
                    return (PrivacyStateViewModel.RecommendedElementsCount <= 0) ? 0 :
                        (int) (PrivacyStateViewModel.AsRecommendedElementsCount * 100.0 / PrivacyStateViewModel.RecommendedElementsCount);
                return 0;
            }
        }

        /// <summary>
        /// Bands: below 40 is low, 90 and above is high, and 40 to 89 is medium, so 77 is medium.
        /// </summary>
        public bool IsPrivacyLevelLow { get { return PrivacyLevelPercent < 40; } }
        public bool IsPrivacyLevelHigh { get { return PrivacyLevelPercent >= 90; } }
        public bool IsPrivacyLevelMedium { get { return !IsPrivacyLevelLow && !IsPrivacyLevelHigh; } }

        public bool IsBCWipeUsable
        {
            get { return _isBCWipeUsable; }
            set
            {
                _isBCWipeUsable = value;
                // Raises the notification on every set, including when the value is unchanged.
                RaisePropertyChanged(nameof(IsBCWipeUsable));
            }
        }

        /// <summary>
        /// Flag that model DAL is filled with JsonDalObjects
        /// </summary>
        public bool IsModelDalFilled
        {
            get
            {
                // Only the first category, its first group and that group's first element are
                // inspected; later categories can still be unfilled when this returns true.
                return
                    Model.PrivacyState != null &&
                    Model.PrivacyState.Categories != null &&
                    Model.PrivacyState.Categories.Count > 0 &&
                    Model.PrivacyState.Categories[0].Groups.Count > 0 &&
                    Model.PrivacyState.Categories[0].Groups[0].Elements.Count > 0 &&
                    Model.PrivacyState.Categories[0].Groups[0].Elements[0].State != null;
            }
        }

        /// <summary>
        /// Initialized with a delegate rather than null, so ProcessDalObject can invoke it directly
        /// without checking for subscribers.
        /// </summary>
        public event System.Action PrivacyStateUpdated = Empty;

        /// <summary>
        /// Initializes constructor. Executes initializing tasks
        /// </summary>
        public PrivacyGuardMainViewModel()
        {
            _ = DebugLogger.IsOn;

            // Both objects come from the default SimpleIoc container and must be registered there
            // before this view model is constructed.
            DisplayString = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<DisplayString>();
            Recent = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<Recent>();
        }

        /// <summary>
        /// Initializes model
        /// </summary>
        /// <param name="directoryPathPrivacyGuard"></param>
        /// <param name="useModelObjectReceivedEvent"></param>
        /// <returns></returns>
        public virtual bool InitializeModel(string directoryPathPrivacyGuard = "", bool useModelObjectReceivedEvent = true)
        {
            // still loading
            if (Application.Current == null)
                return false;

            // Prefix shared by the rethrown file and JSON errors, so the UI gets one consistent
            // lead sentence whatever the cause.
            string errorMsg = "Failed to initialize software data.";

            // Each known failure is rethrown as the same exception type with a clearer message,
            // but without the original as inner exception. Anything else is wrapped in
            // SoftwareException, which keeps the original as inner. If this throws, Model is not
            // assigned by this call.
            try
            {
                Model = new PrivacyGuardModel(directoryPathPrivacyGuard);
            }
            catch (FileNotFoundException)
            {
                throw new FileNotFoundException($"{errorMsg} Configuration file not found.");
            }
            catch (FileFormatException)
            {
                throw new FileFormatException($"{errorMsg} Configuration file format is inappropriate.");
            }
            catch (Newtonsoft.Json.JsonSerializationException)
            {
                throw new Newtonsoft.Json.JsonSerializationException($"{errorMsg} Configuration file does not contain a valid JSON.");
            }
            catch (Newtonsoft.Json.JsonReaderException jsonException)
            {
                // Only this case copies details from the caught exception: its message and JSON
                // path go into the new message.
                throw new Newtonsoft.Json.JsonReaderException($"{errorMsg} Configuration file does not contain valid JSON complied to application object model. Message: {jsonException.Message} Path: {jsonException.Path}");
            }
            catch (Exception e)
            {
                throw new SoftwareException("Failed to initialize Privacy Guard model", e);
            }

            // receive information from background thread model (no need to lock code)
            if (useModelObjectReceivedEvent)
            {
                // Without this subscription, objects produced by the model never reach
                // ProcessDalObject through this view model; with useModelObjectReceivedEvent false
                // the caller must feed it some other way.
                Model.Lock(() =>
                {
                    Model.ObjectReceived += PrivacyGuardModel_ObjectReceived;
                });
            }

            return true;
        }

        /// <summary>
        /// Every UI-side critical section in this class goes through here. Where both locks are
        /// needed, this one is taken first and Model.Lock inside it.
        /// </summary>
        public override void Lock(System.Action action)
        {
            Multithreading.Lock(UILock, action, "Privacy Guard UI lock");
        }

        /// <summary>
        /// Hanlde privacy state data from model. Call ProcessObject asynchronously
        /// </summary>
        /// <param name="obj"></param>
        public void PrivacyGuardModel_ObjectReceived(BCWipeFamilyJsonDalObject obj)
        {
            // ProcessObject locks the model synchronously internally -> deadlock, so every the non-UI thread calling process object must be new.
            new System.Threading.Tasks.Task(
                () =>
                {
                    // Tasks are neither awaited nor kept, so two objects received close together
                    // can run ProcessDalObject in parallel. Lock serializes their merging, but
                    // this code does not fix the order in which they merge.
                    ProcessDalObject(obj);
                }).Start();
        }

        /// <summary>
        /// The base handler runs for every object, null included, before the checks below drop
        /// anything that is not a BCWipeFamilyJsonDalObject. Within that family, only PrivacyState
        /// instances change anything here.
        /// </summary>
        public override void ProcessDalObject(DalObject obj)
        {
            base.ProcessDalObject(obj);

            if (obj == null)
                return;

            if (!(obj is BCWipeFamilyJsonDalObject))
                return;

            // signal that model data are privacy state data and the model data should be applied to view model
            PrivacyStateViewModel oldPrivacyStateViewModel = null;
            // These locals carry results out of the nested locks, so the property notifications
            // and PrivacyStateUpdated at the end run after both locks are released.
            PrivacyStateViewModel receivedPrivacyStateViewModel = null;
            object privacyStateUpdateDalObject = null;

            // holding of internal model data is not required here as privacy state object operation here
            // is always thread safe - it copies model data on one place for one operation only
            Lock(() =>
            {
                Model.Lock(() =>
                {
                    // privacy state object update
                    if (obj is PrivacyState privacyState1)
                    {
                        try
                        {
                            // A failure anywhere in this try block is logged at Notice level.
                            // privacyStateUpdateDalObject then stays null, so no notifications or
                            // events fire for this object.
                            receivedPrivacyStateViewModel = new PrivacyStateViewModel(privacyState1);
                            // The first state to arrive is copied in directly; later states go
                            // through the else branch, which keeps the selected category and
                            // remembers the old values for comparison.
                            if (PrivacyStateViewModel.IsEmpty)
                            {
                                // if current local values ViewModel is empty, apply all read values to view model
                                receivedPrivacyStateViewModel.RaisePropertiesSilentModeOn = true;
                                // Silent mode is set on the received copy before the update and
                                // switched off on the bound instance afterward.
                                PrivacyStateViewModel.UpdateFrom(receivedPrivacyStateViewModel);
                                PrivacyStateViewModel.RaisePropertiesSilentModeOn = false;

                                // Marking recently changed elements happens only on this
                                // first-load path, and only after
                                // RestoreRecentPrivacyStateViewModel has stored a recent state.
                                if (StoredRecentPrivacyStateViewModel != null)
                                {
                                    var storedRecent = (PrivacyState)StoredRecentPrivacyStateViewModel;
                                    foreach (var cat in PrivacyStateViewModel.Categories)
                                        foreach (var grp in cat.Groups)
                                            foreach (var el in grp.Elements)
                                            {
                                                var storedGrpEl = storedRecent.GetGroupElement(cat.Id, grp.Id, el.Id);
                                                // An element is marked when the stored state lacks
                                                // it, when the states differ (true now, false
                                                // stored), or when both radio selections exist and
                                                // their ids differ. If either radio value is null,
                                                // the radio check is skipped.
                                                el.IsRecentlyChanged = (storedGrpEl == null || el.State != storedGrpEl.State
                                                    || (el.CheckedRadioButton != null && storedGrpEl.RadioButton != null && el.CheckedRadioButton.Id != storedGrpEl.RadioButton));
                                            }
                                    // trigger update elements
                                    PrivacyStateViewModel.RaisePropertyChanged(nameof(PrivacyStateViewModel.IsRecentlyChanged));
                                    base.RaisePropertyChanged(nameof(PrivacyStateViewModel));
                                }
                            }
                            else
                            {
                                // A snapshot taken before the update, compared at the end to
                                // decide whether view notifications are needed.
                                oldPrivacyStateViewModel = (PrivacyStateViewModel)PrivacyStateViewModel.Clone();

                                PrivacyStateViewModel.ExecuteInRaisePropertiesSilentMode(() =>
                                {
                                    // The selection is remembered by Id because UpdateFrom may
                                    // replace or reset category objects. If no category is
                                    // selected, "none" is used so that afterward no category
                                    // matches, unless one actually has that Id.
                                    var currentlySelectedCategory = PrivacyStateViewModel.Categories.FirstOrDefault(cat => cat.IsSelected);
                                    // the model data affect the element state - update model without raising events, properties changed events are called separately after
                                    string currentlySelectedCategoryId = currentlySelectedCategory != null ? currentlySelectedCategory.Id : "none";
                                    PrivacyStateViewModel.UpdateFrom(receivedPrivacyStateViewModel);
                                    // show the selected category
                                    foreach (var cat in PrivacyStateViewModel.Categories)
                                    {
                                        // Categories whose Id does not match end up deselected,
                                        // including any that are new in the received data.
                                        cat.IsSelected = cat.Id == currentlySelectedCategoryId;
                                    }
                                });

                            }

                            // Runs on both the first-load and the update path, after the values
                            // are in place.
                            PrivacyStateViewModel.PostDataLoaded();
                            // Set only after every step above succeeded; the check after the locks
                            // relies on this.
                            privacyStateUpdateDalObject = privacyState1;
                        }
                        catch (Exception e)
                        {
                            DebugLogger.Instance.Log(e, false, DebugLogger.LogLevel.Notice);
                        }
                    }
                });
            });

            if (privacyStateUpdateDalObject is PrivacyState)
            {
                // On the first load the old snapshot is null, so notifications always fire. Later
                // they fire only when the merged state differs from the snapshot.
                // PrivacyStateUpdated fires in both cases.
                if (oldPrivacyStateViewModel == null || !PrivacyStateViewModel.Equals(oldPrivacyStateViewModel))
                    RaisePropertiesChanged();
                PrivacyStateUpdated();
            }
        }

        #region Localization

        /// <summary>
        /// The Privacy Guard help file is the default. A successful localization load replaces it,
        /// first with "BCWipe.chm" and then with the localized HelpFile.
        /// </summary>
        public void ApplyCurrentLocalization()
        {
            HelpUtils.MainAppHelpFileName = "BCWipe Privacy Guard.chm";
            ApplyLocalDefinedLocalization();
        }

        /// <summary>
        /// Each lookup runs with the thread UI culture set to null and restores the saved culture
        /// in a finally block, including when a catch returns early.
        /// </summary>
        public void ApplyLocalDefinedLocalization()
        {
            // backup culture
            var currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            // check local path application translations directory
            try
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
                // Only whether reading DirectoryPathAppTranslations throws decides the next step.
                // DirectoryNotFoundException ends localization and keeps the default strings.
                DirectoryInfo localTranslationsDirectory = BCWipeSoftware.DirectoryPathAppTranslations;
            }
            catch (DirectoryNotFoundException e)
            {
                // directory does not exist or error checking
                DebugLogger.Instance.Log(e, false, DebugLogger.LogLevel.Notice);
                return;
            }
            finally
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(currentCulture);
            }

            // check selected localization
            string translationsDirectory = null;

            // backup culture
            currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            // check path to translations directory
            try
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
                // ArgumentException is a SystemException, so it must be caught first to return
                // early. Other SystemExceptions are logged and execution continues with
                // translationsDirectory still null. Directory.Exists(null) is false, so that case
                // is logged below and returns.
                translationsDirectory = BCWipeRegistry.ReadTranslationDirPath(BCWipeSoftware.Bundle);
            }
            catch (ArgumentException)
            {
                // it is normal, no selected localization in e.g. portable mode
                DebugLogger.Instance.Log("Registry key Software\\Jalsalio\\BCWipe value TranslationFolder does not exist - considering translations folder cannot be read", DebugLogger.LogLevel.Notice);
                return;
            }
            catch (SystemException e)
            {
                DebugLogger.Instance.Log(e, false, DebugLogger.LogLevel.Notice);
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log(e, false, DebugLogger.LogLevel.Notice);
                return;
            }
            finally
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(currentCulture);
            }

            // An empty path returns without logging, while a path that does not exist is logged
            // before returning.
            if (translationsDirectory == String.Empty)
                return;

            // check that directory exists
            if (!Directory.Exists(translationsDirectory))
            {
                DebugLogger.Instance.Log($"{BCWipeSoftware.Bundle} bundle translations directory (\"{translationsDirectory}\") does not exist or error checking it", DebugLogger.LogLevel.Notice);
                return;
            }

            // OK, let's try to load it
            currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Only FileNotFoundException and MissingMemberException are turned into warnings
                // here; any other exception passes to the caller after the culture is restored.
                ApplyLocalization(translationsDirectory);
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show(
                    $"Error applying current selected localization.\n\nThe software is not properly installed.",
                    DisplayString.BCWipe, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (MissingMemberException)
            {
                // selected localization does not exist any more (maybe was removed)
                MessageBox.Show(
                    $"Error applying current selected localization.\n\nThe software is not properly installed. Make sure you use the most recent software version provided.",
                    DisplayString.BCWipe, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(currentCulture);
            }
        }

        /// <summary>
        /// Applies selected localization from translation directory
        /// </summary>
        /// <param name="localizationDirName">Bundle installation folder directory</param>
        private void ApplyLocalization(string localizationDirName)
        {
            // load localization
            string localizationFilePath = null;
            try
            {
                // If the file cannot be resolved, the help file keeps whatever
                // ApplyCurrentLocalization set earlier.
                localizationFilePath = BCWipeSoftware.GetLocalizationFilePath(localizationDirName);
            }
            catch (FileNotFoundException e)
            {
                DebugLogger.Instance.Log(e, false, DebugLogger.LogLevel.Notice);
                MessageBox.Show(
                    $"Error applying selected localization. Localization file does not exist.",
                    DisplayString.BCWipe, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Set before loading so that it stays in place if loading fails; the localized
            // HelpFile replaces it only after every load step succeeds.
            HelpUtils.MainAppHelpFileName = "BCWipe.chm";

            Dictionary localization = null;

            // load the localization
            try
            {
                // The order matters. The dictionary is loaded, handed to the shared software,
                // applied to DisplayString, and the view is notified. Only then are localization
                // properties read, and HelpFile comes from those properties.
                localization = StringLocalizer.LoadLocalizationFile(localizationFilePath);
                BCWipeSharedSoftware.LoadLocalizationTranslation(localization);

                // localize all strings
                StringLocalizer.LocalizeUsingLoadedDictionary(DisplayString, localization);
                RaisePropertyChanged(nameof(DisplayString));

                // finally, read localization properties
                StringLocalizer.ReadLocalizationProperties(DisplayString, localizationFilePath);
                HelpUtils.MainAppHelpFileName = DisplayString.HelpFile;
                // The finally block still runs after this return, so the dictionary is reset on
                // success too.
                return;
            }
            catch (SoftwareException e)
            {
                DebugLogger.Instance.Log(e, false, DebugLogger.LogLevel.Notice);
                // This warning uses the PrivacyGuard caption; the other localization warnings use
                // BCWipe. All three are shown on the default desktop with Cancel as the default
                // result.
                MessageBox.Show("Error applying selected localization. Software component is missing, please reinstall the software.",
                    DisplayString.PrivacyGuard,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning,
                    MessageBoxResult.Cancel,
                    System.Windows.MessageBoxOptions.DefaultDesktopOnly
                    );
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                DebugLogger.Instance.Log(e, false, DebugLogger.LogLevel.Notice);
                MessageBox.Show("Error applying selected localization.",
                    DisplayString.BCWipe,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning,
                    MessageBoxResult.Cancel,
                    System.Windows.MessageBoxOptions.DefaultDesktopOnly
                    );
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log(e, false, DebugLogger.LogLevel.Notice);
                MessageBox.Show("Error applying selected localization.",
                    DisplayString.BCWipe,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning,
                    MessageBoxResult.Cancel,
                    System.Windows.MessageBoxOptions.DefaultDesktopOnly
                    );
            }
            finally
            {
                // Runs on success and on failure whenever the file was loaded, which is after
                // DisplayString was already localized on the success path.
                if (localization != null)
                    StringLocalizer.ResetLocalizationDictionary(localization);
            }
        }

        #endregion

        #region Privacy state common

        /// <summary>
        /// Gets the value indicating there is recent privacy state read file existing
        /// </summary>
        public bool IsSavedRecentPrivacyStateExisting
        {
            get
            {
                // Checks a fixed file name, "PrivacyState.recent.json", in the shared Privacy
                // Guard directory.
                return FileSystem.FileExists(System.IO.Path.Combine(BCWipeSharedSoftware.DirectoryInfoJalsalioPrivacyGuard.FullName, "PrivacyState.recent.json"));
            }
        }

        public void RestoreRecentPrivacyStateViewModel()
        {
            // ApplyStoredRecent runs on this separate instance rather than on Model. If it returns
            // false, the previously stored view model is left unchanged.
            var recentModel = new PrivacyGuardModel(Model.DirectoryPathPrivacyGuard, true, false);
            if (recentModel.ApplyStoredRecent())
            {
                StoredRecentPrivacyStateViewModel = new PrivacyStateViewModel(recentModel.PrivacyState);
            }
        }

        /// <summary>
        /// Get the privacy state from model asynchronously. The requested privacy state will be obtained here, all entities of privacy state
        /// requested and bound to UI. After that, the model will raise an event PrivacyStateReceived and PrivacyGuardMainViewModel will update
        /// view model state bindables with all new data.
        /// </summary>
        public virtual void RequestPrivacyState()
        {
            if (Model == null)
                return;

            // Returns without doing anything when InitializeModel has not run. The request is made
            // for the current user's SID.
            Model.GetPrivacyState(UserIdentities.GetCurrentUserSID());
        }

        /// <summary>
        /// Saves privacy state, coming from the model data change and is actual i.e. already in model
        /// </summary>
        /// <returns>True if saving was successful</returns>
        public virtual bool SavePrivacyState(bool updateSavedRecent = true, bool checkRecommendedOnly = false)
        {
            // The snapshot is taken under the UI lock so a background merge cannot change the view
            // model halfway through the conversion.
            PrivacyState savedPrivacyState = null;
            Lock(() =>
            {
                savedPrivacyState = (PrivacyState)PrivacyStateViewModel;
            });

            // A false result throws here, so the method returns only true or throws; the later
            // success checks always see true.
            bool success = Model.SavePrivacyState(savedPrivacyState, UserIdentities.GetCurrentUserSID());

            if (success == false)
            {
                DebugLogger.Instance.Log("PG utility model saving privacy state failed", DebugLogger.LogLevel.Notice);
                throw new InvalidOperationException("Failed saving privacy state");
            }

            DebugLogger.Instance.Log("PG utility model saved privacy state", DebugLogger.LogLevel.Notice);

            // after successful saving of model DAL the model DAL must be read from BCWipe and the new DAL must be loaded into view model again
            // this is another guard, making it double sure about what has been saved
            RequestPrivacyState();

            // check that we got what has been written
            Func<GroupElement, bool> constraint = null;
            // With checkRecommendedOnly, only elements that have recommendations take part in the
            // read-back comparison; otherwise every saved element must match.
            if (checkRecommendedOnly)
                constraint = element => element.HasRecommendations;
            PrivacyState appliedPrivacyState = Model.PrivacyState;
            // A mismatch throws even though the model reported a successful write, so callers
            // cannot tell a failed write from a failed check by exception type.
            if (savedPrivacyState.IncludesWithSameValues(appliedPrivacyState, constraint) == false)
            {
                DebugLogger.Instance.Log("Saved privacy state does not include recommended loaded after saving with the same values", DebugLogger.LogLevel.Notice);
                throw new InvalidOperationException("Failed saving privacy state");
            }

            if (success == true)
            {
                // Only these two derived flags are refreshed here; the rest of the view updates
                // when the re-requested state arrives through ProcessDalObject.
                PrivacyStateViewModel.RaisePropertyChanged(nameof(PrivacyStateViewModel.IsAsRecommended));
                PrivacyStateViewModel.RaisePropertyChanged(nameof(PrivacyStateViewModel.IsOfFullPrivacy));

                // Pass false to skip rewriting the recent state file, as EnableToast does.
                if (updateSavedRecent == true)
                    Lock(() =>
                    {
                        Model.Lock(() =>
                        {
                            SaveRecentPrivacyState();
                        });
                    });

                // signal privacy state has been updated
                DebugLogger.Instance.Try(
                    () =>
                    {
                        BCWipeRegistry.Triggers.ClearPrivacyUpdated();
                    });
                // The trigger is cleared, then set 100 ms later, so it passes through a cleared
                // state before being set again.
                Thread.Sleep(100);
                DebugLogger.Instance.Try(
                    () =>
                    {
                        BCWipeRegistry.Triggers.SetPrivacyUpdated();
                    });
            }

            return success;
        }

        public void SaveRecentPrivacyState()
        {
            // Writes the model's current state, not the view model's. A failure is shown as an
            // error message and the handler returns true.
            DebugLogger.Instance.Try(
                () =>
                {
                    Model.WriteRecentPrivacyStateFile(Model.PrivacyState);
                },
                ex =>
                {
                    RaiseViewMessageNeededError(DisplayString.ErrorSavingRecentPrivacyState);
                    return true;
                });
        }

        public void StoreOriginalPrivacyStateIfNeeded()
        {
            // Writes only when the model uses an original privacy state.
            if (Model.UsesOriginalPrivacyState)
                Model.WriteOriginalPrivacyStateFileIfInexistent(Model.PrivacyState);
        }

        /// <summary>
        /// Sends BCWipe service notification about Privacy Guard notification trigger off
        /// </summary>
        public void BCWipeServiceTriggerOffPGNotification()
        {
            if (ServiceModel != null)
            {
                // The notification has no task id and turns off the Privacy Guard state-changed
                // trigger.
                var notification = new Notification()
                {
                    TaskId = null,
                    TypeId = NotificationTypeId.PrivacyGuard,
                    TriggerId = NotificationTriggerType.StateIsChanged,
                    State = NotificationState.TriggerOff,
                };
                ServiceModel.SendEventSetNotificationTriggerState(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.Event.EventIdPrivacyGuard, notification, false);
            }
            else
                DebugLogger.Instance.Log("BCWipe service model is null", DebugLogger.LogLevel.Notice);
        }

        #endregion

        #region Privacy state saving

        /// <summary>
        /// Save settings of a single setting element
        /// </summary>
        /// <param name="hierarchyIds"></param>
        public virtual void SaveGroupElementConfirmed(IList<string> hierarchyIds)
        {
            // hierarchyIds needs at least three entries; the third, index 2, names the element in
            // the log messages.
            DebugLogger.Instance.Log("Saving element " + hierarchyIds[2] + "...");

            PrivacyState savedPrivacyState = null;
            Lock(() =>
            {
                // A conversion failure is swallowed here and leaves savedPrivacyState null, which
                // then turns into the InvalidOperationException below.
                DebugLogger.Instance.Try(
                    () =>
                    {
                        savedPrivacyState = (PrivacyState)PrivacyStateViewModel;
                    },
                    ex =>
                    {
                        return true;
                    });
            });

            if (savedPrivacyState == null)
            {
                throw new InvalidOperationException("Failed casting privacy state view model to model data");
            }

            // get saved element
            var savedElement = savedPrivacyState.GetGroupElement(hierarchyIds);
            if (savedElement == null)
            {
                throw new InvalidOperationException("Failed casting settings group element " + hierarchyIds[2] + " view model to model data");
            }

            // create write dal object
            bool success = Model.SaveGroupElement(savedElement, UserIdentities.GetCurrentUserSID());

            if (!success)
            {
                DebugLogger.Instance.Log($"Saving element {savedElement} failed");
            }
            else
            {
                DebugLogger.Instance.Log("Saved element " + savedElement.Id);
            }

            if (success)
            {
                // Waits 500 ms after a successful write before reading the state back.
                Thread.Sleep(500);

                // after successful saving of model element the model elements must be read from model DAL again
                // and the new model values must be updated into view model
                // this is another guard, making it double sure that the model data has been updated indeed (while we return from model in blocked call)
                DebugLogger.Instance.Try(
                    () =>
                    {
                        // success is cleared around the read so that an exception from
                        // GetPrivacyState leaves it false, which skips the service notification
                        // and the trigger below. An exception in the comparison or the recent-file
                        // write happens after it is set back to true, so those steps still run.
                        success = false;
                        Model.GetPrivacyState(UserIdentities.GetCurrentUserSID());
                        success = true;
                        // after return from model DAL is read

                        // now check recent privacy state file
                        if (Model.PrivacyState.GetGroupElement(hierarchyIds).State == savedElement.State)
                        {
                            Model.Lock(() =>
                            {
                                SaveRecentPrivacyState();
                            });
                        }
                    },
                    ex =>
                    {
                        RaiseViewMessageNeededWarning("Failed updating displayed privacy state: " + ex.Message);
                        return true; // VM should not crash if MODEL fails. Messages are shown in the UI.
                    });

                if (success == true)
                {
                    // Send STOP notification to BCWipe service to turn off the current notification (tray icon and sound alert)
                    if (BCWipeSharedSoftware.IsInstalledBCWipeGui)
                    {
                        DebugLogger.Instance.Try(
                            () =>
                            {
                                BCWipeServiceTriggerOffPGNotification();
                            });
                    }

                    // signal privacy state has been updated
                    DebugLogger.Instance.Try(
                        () =>
                        {
                            BCWipeRegistry.Triggers.ClearPrivacyUpdated();
                        });
                    Thread.Sleep(100);
                    DebugLogger.Instance.Try(
                        () =>
                        {
                            BCWipeRegistry.Triggers.SetPrivacyUpdated();
                        });
                }
            }
        }

        /// <summary>
        /// Each of the four Set methods applies a preset to Model and then copies it into the bound
        /// view model with SuppressSaveLoad on, turning it off in finally. None of them saves,
        /// takes a lock or raises PrivacyStateUpdated.
        /// </summary>
        public void SetJalsalioRecommendedPrivacyState()
        {
            Model.ApplyJalsalioRecommended();
            try
            {
                PrivacyStateViewModel.SuppressSaveLoad = true;
                PrivacyStateViewModel.UpdateFrom(new PrivacyStateViewModel(Model.PrivacyState));
            }
            finally
            {
                PrivacyStateViewModel.SuppressSaveLoad = false;
            }
        }
        public void SetFullPrivacyPrivacyState()
        {
            Model.ApplyFullPrivacy();
            try
            {
                PrivacyStateViewModel.SuppressSaveLoad = true;
                PrivacyStateViewModel.UpdateFrom(new PrivacyStateViewModel(Model.PrivacyState));
            }
            finally
            {
                PrivacyStateViewModel.SuppressSaveLoad = false;
            }
        }
        public void SetOriginalPrivacyState()
        {
            Model.ApplyStoredOriginal();
            try
            {
                PrivacyStateViewModel.SuppressSaveLoad = true;
                PrivacyStateViewModel.UpdateFrom(new PrivacyStateViewModel(Model.PrivacyState));
            }
            finally
            {
                PrivacyStateViewModel.SuppressSaveLoad = false;
            }
        }

        public void SetRecentPrivacyState()
        {
            // The result of ApplyStoredRecent is not checked here, so the view model is refreshed
            // from Model whether or not a recent state was applied.
            Model.ApplyStoredRecent();
            try
            {
                PrivacyStateViewModel.SuppressSaveLoad = true;
                PrivacyStateViewModel.UpdateFrom(new PrivacyStateViewModel(Model.PrivacyState));
            }
            finally
            {
                PrivacyStateViewModel.SuppressSaveLoad = false;

            }
        }

        #endregion

        /// <summary>
        /// The level properties are derived from the element counts, so they are notified alongside
        /// the view model itself.
        /// </summary>
        public void RaisePropertiesChanged()
        {
            PrivacyStateViewModel.RaisePropertiesChanged();
            base.RaisePropertyChanged(nameof(PrivacyStateViewModel));
            base.RaisePropertyChanged(nameof(PrivacyLevelPercent));
            base.RaisePropertyChanged(nameof(IsPrivacyLevelLow));
            base.RaisePropertyChanged(nameof(IsPrivacyLevelMedium));
            base.RaisePropertyChanged(nameof(IsPrivacyLevelHigh));
        }

        public bool CheckPrivacyStateIncludesRecent()
        {
            // Returns true when every value in the stored recent state appears with the same value
            // in Model's state. The result of ApplyStoredRecent is not checked before comparing.
            var recentModel = new PrivacyGuardModel(Model.DirectoryPathPrivacyGuard, true, false);
            recentModel.ApplyStoredRecent();

            return Model.PrivacyState.IncludesWithSameValues(recentModel.PrivacyState);
        }

        #region action items

        /// <summary>
        /// Indicates that toast notifications (<see cref='GroupElementViewModel'/>IsToastNotificationsElement)
        /// should and can be enabled with the <see cref="EnableToast"/> method.
        /// Returns null when the privacy state is not available.
        /// </summary>
        public bool? CanEnableToast
        {
            // There are three outcomes: null with no privacy state, false when there is no toast
            // element, and otherwise true only when toasts are supported and not yet enabled.
            get
            {
                if (PrivacyStateViewModel == null)
                    return null;

                if (PrivacyStateViewModel.GetGroupElementToastNotifications() is null)
                    return false;

                return Toast.IsSupported && !Toast.IsEnabled;
            }
        }

        public long ViewModelId { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        /// <summary>
        /// Enables toast notifications when they are supported and it is possible to enable them on the user account.
        /// <para/>
        /// Can be called regardless <see cref="CanEnableToast"/> property value, in such case the property setter is checked first.
        /// </summary>
        /// <returns></returns>
        public bool EnableToast()
        {
            // CanEnableToast is not checked here. The element is set and saved without updating
            // the recent file, and a failed save or read-back check throws
            // InvalidOperationException from SavePrivacyState.
            var toastElement = PrivacyStateViewModel.GetGroupElementToastNotifications();
            if (toastElement != null)
            {
                toastElement.State = true;
                return SavePrivacyState(false);
            }

            return false;
        }

        #endregion

        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            throw new NotSupportedException();
        }

        public IViewModel Clone()
        {
            throw new NotSupportedException();
        }

        public void ApplyRecentValues()
        {
            throw new NotSupportedException();
        }

        public void EndBCWipeSession()
        {
            try
            {
                // A null ServiceModel raises NullReferenceException, which is a SystemException
                // and so is wrapped below like a send failure.
                ServiceModel.SendEventPrivacyGuardModeOff(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.Event.EventIdPrivacyGuard);

                // Give service some time to process the event
                System.Threading.Thread.Sleep(100);
            }
            catch (SystemException e)
            {
                throw new ApplicationException("Error sending Privacy Guard mode off event. ", e);
            }
            finally
            {
                // Runs whether or not the event was sent, so IsBCWipeUsable always ends true.
                IsBCWipeUsable = true;
            }
        }
    }
}
