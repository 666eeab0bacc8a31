/*
 * Keeps the main view model's license state, its job and task set collections, and its volume list
 * in step with the model and a native library. License data comes from the native library, which
 * writes JSON into a temporary file. That JSON is parsed into LicenseInfo, stored in the model and
 * copied into bindable license properties by UpdateViewModelLicense. TryApplyCurrentLicense and
 * ShowLicenseDialog both follow that path, the latter only after running the registration utility.
 * Task set view models are merged into or added to JobViewModels and the flat ViewModels list,
 * using IDs from a locked counter. Volume view models are rebuilt from the model's computer state,
 * filtered by the enterprise flag and given wiped amounts from drive data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;
using System.Runtime.Remoting;
using System.Globalization;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Threading;

using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.Windows;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Shortcuts;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using System.ComponentModel;
using Jalsalio.UI.Windows.Diagnostics;
using System.Windows.Input;
using Jalsalio.UI.Utils;
using Jalsalio.UI.BCWipe.Shared.DllExports;

using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    /// <summary>
    /// Main view model.
    /// </summary>
    public partial class BCWipeMainViewModel : BaseMainViewModel
    {
        #region Methods

        /// <summary>
        /// Raises the restore points warning.
        /// </summary>
        public void RaiseViewRestorePointsWarningNeeded(Func<object, object> functionAfterShow = null)
        {
            // Goes through the shared essential-warning path with the restore points text, passing
            // true and forwarding the optional callback unchanged.
            RaiseViewEssentialWarningNeeded(DisplayString.WarningRestorePointsDetected, DisplayString.BCWipe, true, functionAfterShow);
        }

        /// <summary>
        /// Removes the job view model.
        /// </summary>
        /// <param name="jobViewModel">Job view moel.</param>
        public void RemoveJobViewModel(JobViewModel jobViewModel)
        {

            // The job list is matched by task set Id, while the flat ViewModels list below is
            // matched by ViewModelId, because the two collections are keyed differently.
            var foundVm = JobViewModels.FirstOrDefault(vm => vm.Id == jobViewModel.Id);
            if (foundVm != null)
            {
                // The removal is marshalled to the UI dispatcher with a synchronous Invoke, so
                // JobViewModels no longer holds the item when this call returns.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    JobViewModels.Remove(foundVm);
                }));
            }

            var baseVmFound = ViewModels.FirstOrDefault(vm => vm.ViewModelId == jobViewModel.ViewModelId);

            if (baseVmFound != null)
            {
                ViewModels.Remove(baseVmFound);
                // UpdateTaskSetViewModelFrom adds a task set to ViewModels together with its
                // schedule view model, so both are removed here to keep ViewModels from holding an
                // orphaned schedule.
                var taskSetViewModel = baseVmFound as TaskSetViewModel;
                if (taskSetViewModel != null)
                {
                    if (taskSetViewModel.ScheduleViewModel != null)
                    {
                        ViewModels.Remove(taskSetViewModel.ScheduleViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the task set view model from.
        /// </summary>
        /// <param name="taskSetViewModel">The task set view model.</param>
        /// <param name="substituteGeneralSettings">if set to <c>true</c> [substitute general settings].</param>
        public void UpdateTaskSetViewModelFrom(TaskSetViewModel taskSetViewModel, bool substituteGeneralSettings = false)
        {
            // Without a current WPF application there is no dispatcher to use, and the whole
            // update is skipped without any error.
            if (Application.Current != null)
            {
                // All the work runs synchronously on the UI thread because JobViewModels and
                // ViewModels are collections the views bind to.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    // Points the incoming options back at the incoming task set before either one
                    // is merged or adopted below.
                    if (taskSetViewModel.OptionsViewModel != null)
                        taskSetViewModel.OptionsViewModel.TaskSetViewModel = taskSetViewModel;

                    // An existing entry must match both Id and UserSID, so the same Id under
                    // another user SID counts as new. The as-cast yields null for a matching job
                    // view model of another type, which also sends it to the add branch.
                    var taskSetVM = JobViewModels.FirstOrDefault(vm => (vm.Id == taskSetViewModel.Id) && (vm.UserSID == taskSetViewModel.UserSID)) as TaskSetViewModel;
                    if (taskSetVM != null)
                    {
                        // The status and its display text are captured before UpdateFrom so they
                        // can be put back when the incoming data would blank or regress them.
                        var lastStatus = taskSetVM.Status;
                        var lastStatusDisplay = taskSetVM.StatusDisplay;
                        try
                        {
                            taskSetVM.UpdateFrom(taskSetViewModel, true);
                        }
                        finally
                        {
                            // This runs in finally so the five child view models keep their fixed
                            // task types even if UpdateFrom throws partway through.
                            taskSetVM.LocalHistoryViewModel.TaskType = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task.TaskType.WipeLocalHistory;
                            taskSetVM.InternetHistoryViewModel.TaskType = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task.TaskType.WipeInternetHistory;
                            taskSetVM.DeleteWithWipingViewModel.TaskType = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task.TaskType.DeleteWithWiping;
                            taskSetVM.WipeFreeSpaceViewModel.TaskType = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task.TaskType.WipeFreeSpace;
                            taskSetVM.PhysicalDiskVolumesViewModel.TaskType = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task.TaskType.PhysicalDiskVolumes;
                        }

                        //
                        // Task overview and Dashboard is misleading about time
                        //
                        // Cannot be empty, if internally set...
                        if (taskSetVM.StatusDisplay.Trim() == string.Empty)
                        {
                            // For example, if UpdateFrom leaves StatusDisplay as only spaces, the
                            // text shown before the update is restored.
                            taskSetVM.StatusDisplay = lastStatusDisplay;
                        }

                        // When substituting, the options are merged into the existing options
                        // object so bindings that hold it keep working. The incoming object is
                        // adopted only when the existing task set has no options.
                        if (substituteGeneralSettings)
                        {
                            if (taskSetVM.OptionsViewModel != null)
                            {
                                if (taskSetViewModel.OptionsViewModel != null)
                                {
                                    // The options are copied into the existing options object.
                                    taskSetVM.OptionsViewModel.UpdateFrom(taskSetViewModel.OptionsViewModel, false);
                                }
                            }
                            else
                            {
                                taskSetVM.OptionsViewModel = taskSetViewModel.OptionsViewModel;
                            }
                        }

                        // Keeps a running status when the incoming data reports Stopped but the
                        // task set was not stopped before. Example: lastStatus is Started, the
                        // incoming status is Stopped and UpdateFrom set Stopped, so Status goes
                        // back to Started and both status properties are raised.
                        if ((lastStatus != TaskSetStatus.Stopped) && (taskSetViewModel.Status == TaskSetStatus.Stopped) && (taskSetVM.Status != lastStatus))
                        {
                            taskSetVM.Status = lastStatus;
                            taskSetVM.RaisePropertyChanged("Status");
                            taskSetVM.RaisePropertyChanged("StatusDisplay");
                        }
                        else if ((taskSetVM.Status == lastStatus) || (taskSetVM.Status == TaskSetStatus.Started))
                        {
                            // Reached only when the status is unchanged or Started. For an
                            // Assigned status, the previous display text is put back unless it
                            // already contains the assigned-state text, and StatusDisplay is
                            // raised either way.
                            if ((taskSetVM.Status == TaskSetStatus.Assigned) &&
                                ((taskSetVM.Status != TaskSetStatus.Started) ||
                                !(!taskSetVM.StatusDisplay.Contains(DisplayString.TaskStateAssigned) && (taskSetVM.StatusDisplay != DisplayString.TaskSetRunning) && !lastStatusDisplay.Contains(DisplayString.TaskStateAssigned))))
                            {
                                if (!lastStatusDisplay.Contains(DisplayString.TaskStateAssigned))
                                {
                                    taskSetVM.StatusDisplay = lastStatusDisplay;
                                }
                                taskSetVM.RaisePropertyChanged("StatusDisplay");
                            }
                        }

                        // Schedule and options may have been replaced by UpdateFrom or by the
                        // substitution above, so both are raised again.
                        taskSetVM.RaisePropertyChanged("ScheduleViewModel");
                        taskSetVM.RaisePropertyChanged("OptionsViewModel");
                    }
                    else
                    {
                        //
                        // Only insert special profiles when command line utility inserts it...
                        //
                        if (!taskSetViewModel.IsSpecial)
                        {
                            // A ViewModelId of 0 is treated as unassigned and replaced with a
                            // fresh ID from the shared counter.
                            if (taskSetViewModel.ViewModelId == 0)
                            {
                                taskSetViewModel.ViewModelId = GetNewViewModelId();
                            }
                            ViewModels.Add(taskSetViewModel);

                            // ScheduleViewModel is used here without a null check, so a new task
                            // set must arrive with a schedule view model.
                            if (taskSetViewModel.ScheduleViewModel.ViewModelId == 0)
                            {
                                taskSetViewModel.ScheduleViewModel.ViewModelId = GetNewViewModelId();
                            }
                            ViewModels.Add(taskSetViewModel.ScheduleViewModel);

                            // The task set now sits in ViewModels, next to its schedule, and in
                            // JobViewModels; RemoveJobViewModel undoes all three entries.
                            JobViewModels.Add(taskSetViewModel);

                            taskSetViewModel.UpdateCheckedItemsViews();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Checks if saving of file or of any other data is needed.
        /// </summary>
        /// <param name="silent">Ask for data saving or not.</param>
        /// <returns>Always <c>false</c>; no saving is needed.</returns>
        public bool CheckDataSavingNeeded(bool silent = false)
        {
            // Returns false for every input, so RefreshComputerState always passes its saving
            // check.
            return false;
        }

        /// <summary>
        /// Starts the apply current license.
        /// </summary>
        public void StartApplyCurrentLicense()
        {
            // Starts TryApplyCurrentLicense on a thread-pool task and returns at once without
            // waiting. The license properties and notifications therefore change later, on that
            // task's thread.
            new System.Threading.Tasks.Task(() => TryApplyCurrentLicense()).Start();
        }

        /// <summary>
        /// Tries the apply license option.
        /// </summary>
        public void TryApplyCurrentLicense()
        {
            // filePath is set only after both checks below pass, and the finally block deletes the
            // file only when it is set.
            string filePath = null;
            JObject jsonLicense = null;

            LicenseInfo licenseInfo = null;

            // Saved so the finally block can give the thread its UI culture back after the neutral
            // culture is forced below.
            var currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            try
            {
                //
                // Retrieve license info strings in localized language from rc.dll and Global.xml
                // CultureInfo.InvariantCulture first best set to zero to force English
                // as the culture is handled in the unmanaged library GetLicenseInfoJson...
                //
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

                //
                // Get a temporary file name.
                //
                string tempFilePath = null;
                try
                {
                    // On an IOException tempFilePath stays null. The native call still runs with
                    // null, and the null check below then reports a licensing error.
                    tempFilePath = Path.GetTempFileName();
                }
                catch (IOException ioEx)
                {
                    DebugLogger.Instance.Log(ioEx);
                }

                //
                // Get license info JSON data...
                //
                object resultCode = null;

                try
                {
                    // The native call writes the license JSON into the file at tempFilePath; its
                    // return value is only tested for null below.
                    Shared.DllExports.BCWipe.ExecuteExported(() =>
                    {
                        resultCode = Shared.DllExports.BCWipe.GetLicenseInfoJson(tempFilePath);
                    });
                }
                catch (DllNotFoundException dllNotFoundEx)
                {
                    // A missing native library is reported with the expected file name under the
                    // Shared folder. Returning here still runs the finally block, which restores
                    // the culture.
                    DebugLogger.Instance.Log(dllNotFoundEx);
                    RaiseViewMessageNeededError(DisplayString.ErrorApplicationComponentMissing + " " + string.Format(DisplayString.WarningFileNotExists, "Shared/" + Shared.DllExports.BCWipe.FileName), 0);
                    return;
                }
                catch (TargetInvocationException targetEx)
                {
                    DebugLogger.Instance.Log(targetEx);
                    // Shows the message of the exception wrapped by the invocation failure as a
                    // warning, then leaves the current license in place.
                    RaiseViewMessageNeededWarning(targetEx.InnerException.Message, 0);
                    return;
                }

                // resultCode stays null only if ExecuteExported did not run the delegate; a null
                // path means no temporary file was created.
                if ((resultCode == null) || (tempFilePath == null))
                {
                    RaiseViewMessageNeededError(DisplayString.ErrorLicensing, 0);
                    return;
                }

                //
                // Open the temporary file and read the JSON license info from it.
                //
                filePath = tempFilePath;
                using (var sr = new StreamReader(filePath))
                {
                    // An empty file means the native side wrote no license data. This is reported
                    // as a licensing error and no license is applied.
                    if (sr.EndOfStream)
                    {
                        RaiseViewMessageNeededError(DisplayString.ErrorLicensing, 0);
                        return;
                    }

                    // A malformed file throws JsonReaderException, which is logged below;
                    // jsonLicense then stays null and the current license is kept.
                    jsonLicense = JObject.Parse(sr.ReadToEnd());
                }
            }
            catch (JsonReaderException jsonReaderEx)
            {
                DebugLogger.Instance.Log(jsonReaderEx);
            }
            catch (Exception ex)
            {
                DebugLogger.Instance.Log(ex);
            }
            finally
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    try
                    {
                        // Deletion failures are only logged, so they cannot stop the parsed
                        // license from being applied.
                        File.Delete(filePath);
                    }
                    catch (Exception ex)
                    {
                        DebugLogger.Instance.Log(ex);
                    }
                }

                if (jsonLicense != null)
                {
                    // The license is applied in finally, only after a successful parse. The model
                    // and the view model are updated together under Model.Lock so code using that
                    // lock never sees them out of step.
                    licenseInfo = jsonLicense.ToObject<LicenseInfo>();

                    Model.Lock(() =>
                    {
                        Model.SetLicense(licenseInfo);

                        UpdateViewModelLicense(licenseInfo);
                    });

                    // The availability flags are raised after the lock is released so bindings
                    // re-read them against the new license.
                    RaisePropertyChanged("IsLicenseValid");
                    RaisePropertyChanged("IsSsdManagerAvailable");
                    RaisePropertyChanged("IsTransparentWipingAvailable");
                    RaisePropertyChanged("IsSwapFileEncryptionAvailable");
                    RaisePropertyChanged("IsWipingSchemeListAvailable");
                }
                // Restored last, on every exit path including the early returns inside the try
                // block.
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(currentUICulture);
            }
        }

        /// <summary>
        /// Shows the license dialog.
        /// </summary>
        public void ShowLicenseDialog()
        {
            // Stays null if the locked delegate never ran, and the later test treats that case
            // like a success.
            bool? registrationResult = null;

            try
            {
                // Locking on FileSystem.LastResult keeps other callers from changing it between
                // ExecuteFile and the read a few lines below.
                Multithreading.Lock(FileSystem.LastResult, () =>
                {
                    // Runs the command line utility found in the entry assembly's folder with the
                    // Registration argument, modally and with an elevation check.
                    var res = FileSystem.ExecuteFile
                        (
                            Path.Combine(
                            Directory.GetParent(Assembly.GetEntryAssembly().Location).FullName,
                            Shared.BCWipeSharedSoftware.FileNameCommandLineUtilityExe), "Registration", elevationCheck: true, modal: true);

                    // Success needs both a true result from ExecuteFile and a LastResult equal to
                    // 0. Example: ExecuteFile returns true but LastResult is 1, giving false, so
                    // no license reload follows.
                    registrationResult = res && Equals(FileSystem.LastResult, 0);
                }, "FileSystem.LastResult");
            }
            catch (InvalidOperationException invOpEx)
            {
                // The two specific handlers come before SystemException, from which both of their
                // types derive. Any of the three ends the method without reloading the license.
                DebugLogger.Instance.Log(invOpEx);
                return;
            }
            catch (Win32Exception win32Ex)
            {
                DebugLogger.Instance.Log(win32Ex);
                return;
            }
            catch (SystemException systemEx)
            {
                DebugLogger.Instance.Log(systemEx);
                return;
            }

            // The license is read again after a successful registration or when no result was
            // recorded; a failed registration leaves the current license untouched.
            if ((registrationResult == null) || registrationResult.Value == true)
            {
                object resultCode = null;
                string filePath = null;
                JObject jsonLicense = null;

                var currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                try
                {
                    //
                    // Retrieve license info strings in localized language from rc.dll and Global.xml
                    // CultureInfo.InvariantCulture first best set to zero to force English
                    // as the culture is handled in the unmanaged library GetLicenseInfoJson...
                    //
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

                    //
                    // Get license info JSON data...
                    //
                    string tempFilePath = null;
                    try
                    {
                        tempFilePath = Path.GetTempFileName();
                    }
                    catch (IOException)
                    {
                        // This return still runs the finally block, which only restores the
                        // culture because no file path or JSON has been set yet.
                        resultCode = null;
                        return;
                    }

                    int code = 0;
                    try
                    {
                        // Native failures are logged and swallowed here; the file is read anyway,
                        // and its content decides whether a license is applied.
                        Shared.DllExports.BCWipe.ExecuteExported(() =>
                        {
                            code = Shared.DllExports.BCWipe.GetLicenseInfoJson(tempFilePath);
                        });
                    }
                    catch (Exception ex)
                    {
                        DebugLogger.Instance.Log(ex);
                    }

                    // The temporary file path travels through resultCode, which is not null at
                    // this point because GetTempFileName succeeded.
                    resultCode = tempFilePath;

                    if (resultCode == null)
                    {
                        return;
                    }

                    filePath = (string)resultCode;
                    using (var sr = new StreamReader(filePath))
                    {
                        jsonLicense = JObject.Parse(sr.ReadToEnd());
                    }
                }
                catch (TargetInvocationException targetEx)
                {
                    // Only the wrapped exception is logged before returning; the finally block
                    // still deletes the file and restores the culture.
                    DebugLogger.Instance.Log(targetEx.InnerException);
                    return;
                }
                finally
                {
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch (Exception ex)
                        {
                            DebugLogger.Instance.Log(ex);
                        }
                    }

                    // Unlike TryApplyCurrentLicense, this path applies the license without
                    // Model.Lock. It also resets wiping scheme defaults and rebuilds the volume
                    // list, whose network entries depend on LicenseIsEnterprise.
                    if (jsonLicense != null)
                    {
                        var jsonLicenseInfo = jsonLicense.ToObject<LicenseInfo>();

                        Model.SetLicense(jsonLicenseInfo);

                        UpdateViewModelLicense(jsonLicenseInfo);

                        SetWipingSchemeNamesLicenseDefault();

                        UpdateViewModelsVolume();

                        RaisePropertyChanged("IsLicenseValid");
                        RaisePropertyChanged("IsSsdManagerAvailable");
                        RaisePropertyChanged("IsTransparentWipingAvailable");
                        RaisePropertyChanged("IsSwapFileEncryptionAvailable");
                        RaisePropertyChanged("IsWipingSchemeListAvailable");
                    }

                    // Restores the culture saved before the neutral culture was forced, on every
                    // exit path of the try block.
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(currentUICulture);
                }
            }
        }

        #endregion // Methods

        #region Public Interface

        #region Startup Behaviour

        /// <summary>
        /// Gets or sets the startup behaviour.
        /// </summary>
        /// <value>The startup behaviour flags.</value>
        public Enums.StartupBehaviour StartupBehaviour { get; set; }

        #endregion // Startup Behaviour

        #region Licensing

        /// <summary>
        /// Gets or sets the value that indicated if the current license is enterprise.
        /// </summary>
        public bool LicenseIsEnterprise { get; set; }

        /// <summary>
        /// Gets or sets the license button text.
        /// </summary>
        public string LicenseButtonText { get; set; }

        /// <summary>
        /// Gets or sets the license days left.
        /// </summary>
        public int LicenseDaysLeft { get; set; }

        /// <summary>
        /// Gets or sets the value that indicated if the current license is valid (to check how many days are left).
        /// </summary>
        public bool LicenseIsValid
        {
            get
            {
                // Example: a LicenseDaysLeft of 0 or less gives false, and 1 gives true.
                return LicenseDaysLeft > 0;
            }
        }

        /// <summary>
        /// Gets or sets the license enable registration.
        /// </summary>
        public bool LicenseEnableRegistration { get; set; }

        /// <summary>
        /// Gets or sets the license heading.
        /// </summary>
        public string LicenseHeading { get; set; }

        /// <summary>
        /// Gets the license heading display.
        /// </summary>
        public string LicenseHeadingDisplay
        {
            get
            {
                // Example: a demo heading with 12 days left and no activation error gives the
                // capitalized heading followed by the day count and DaysLeft text in parentheses.
                // With an activation error, the Expired text is shown instead.
                string licenseDaysLeftString = null;
                if (LicenseIsActivationStatusError)
                {
                    licenseDaysLeftString = DisplayString.Expired;
                }
                else
                {
                    licenseDaysLeftString = LicenseIsValid ? LicenseDaysLeft + " " + DisplayString.DaysLeft : DisplayString.Expired;
                }
                // The suffix is added only for demo licenses, and the combined text is passed with
                // 95 to StringUtils.ContractTo.
                return StringUtils.ContractTo(95, StringUtils.CapitalizeStart(LicenseHeading) + (LicenseIsDemo ? " (" + licenseDaysLeftString + ")" : string.Empty));
            }
        }

        /// <summary>
        /// Indicates if the licensing URL link should be visible in the UI.
        /// </summary>
        public bool LicenseIsLinkShown
        {
            get
            {
                // LicenseIsExpired is set in UpdateViewModelLicense from the Expired flag or a day
                // count of zero or less.
                return LicenseIsDemo || LicenseIsExpired;
            }
        }

        /// <summary>
        /// Client Activation Status.
        /// </summary>
        public string LicenseActivationStatusInternal { get; set; }

        /// <summary>
        /// Client Activation Status, getter.
        /// </summary>
        public string LicenseActivationStatus
        {
            get
            {
                if (LicenseActivationStatusInternal == null)
                {
                    // Null means the license supplied no activation status, so bindings get an
                    // empty string instead of a lookup.
                    return string.Empty;
                }
                // The raw status text is passed as it is to GetLocalizedSingleString.
                return DisplayString.GetLocalizedSingleString(LicenseActivationStatusInternal);
            }
        }

        /// <summary>
        /// Client Activation Status defined.
        /// </summary>
        public bool LicenseIsActivationStatusDefined
        {
            get
            {
                return LicenseActivationStatusInternal != null;
            }
        }

        /// <summary>
        /// Client Activation Status in Error state (Can't connect to server).
        /// </summary>
        public bool LicenseIsActivationStatusError
        {
            get
            {
                // Any non-demo license counts as being in the error state, whatever its activation
                // status. A demo license counts only when a status is defined and its upper-cased
                // text contains ERROR, so a demo with a null status gives false.
                return (!LicenseIsDemo || ((LicenseIsActivationStatusDefined) && LicenseActivationStatusInternal.ToUpper().Contains("ERROR")));
            }
        }

        /// <summary>
        /// Updates the license info.
        /// </summary>
        /// <param name="licenseInfo">The license info.</param>
        public void UpdateViewModelLicense(LicenseInfo licenseInfo)
        {
            // Each value is assigned and then raised by name, because these are plain
            // auto-properties that send no notification themselves.
            LicenseButtonText = licenseInfo.Button;
            RaisePropertyChanged("LicenseButtonText");

            // Only the BCWipe and BestCrypt bundles change LicenseDescription. For any other
            // bundle it keeps its previous value, but the change is still raised.
            if (BCWipeSoftware.Bundle == BCWipeSoftware.SoftwareBundle.BCWipe)
            {
                // For this bundle the license description is shown as given, with a space appended
                // when the license has expired.
                LicenseDescription = licenseInfo.Description;

                if (licenseInfo.Expired)
                {
                    LicenseDescription += " ";
                }
            }
            //
            // Add information about BestCrypt support and link in Help -> License panel in BestCrypt Suites
            //
            else if (BCWipeSoftware.Bundle == BCWipeSoftware.SoftwareBundle.BestCrypt)
            {
                if (licenseInfo.Expired)
                {
                    // For the other bundle tested, an expired license shows only the
                    // bundled-product text; otherwise that text follows the description on a new
                    // line.
                    LicenseDescription = DisplayString.BCWipeIsWithBestCrypt;
                }
                else
                {
                    LicenseDescription = licenseInfo.Description + Environment.NewLine + DisplayString.BCWipeIsWithBestCrypt;
                }
            }
            // Raised for every bundle, including those whose description was left unchanged above.
            RaisePropertyChanged("LicenseDescription");

            LicenseIsEnterprise = licenseInfo.Enterprise;
            RaisePropertyChanged("LicenseIsEnterprise");

            LicenseDaysLeft = licenseInfo.DaysLeft;
            RaisePropertyChanged("LicenseDaysLeft");
            RaisePropertyChanged("LicenseIsValid");

            LicenseEnableRegistration = licenseInfo.EnableRegistration;
            RaisePropertyChanged("LicenseEnableRegistration");

            LicenseIsDemo = licenseInfo.Demo;
            // Example: Expired false with DaysLeft 0 still gives LicenseIsExpired true.
            LicenseIsExpired = licenseInfo.Expired || (licenseInfo.DaysLeft <= 0);
            RaisePropertyChanged("LicenseIsDemo");
            RaisePropertyChanged("LicenseIsExpired");
            RaisePropertyChanged("LicenseIsLinkShown");

            LicenseHeading = licenseInfo.Heading;
            RaisePropertyChanged("LicenseHeading");
            RaisePropertyChanged("LicenseHeadingDisplay");
            // Also raised on AppSettingsViewModel so bindings against that view model re-read the
            // heading.
            AppSettingsViewModel.RaisePropertyChanged("LicenseHeadingDisplay");

            // A built-in default is used when the license supplies no link or an empty one.
            LicenseLink = "http://www.vendor.example";
            if (!string.IsNullOrEmpty(licenseInfo.Link))
            {
                LicenseLink = licenseInfo.Link;
            }
            RaisePropertyChanged("LicenseLink");

            // The link text falls back the same way when the license gives none.
            LicenseLinkText = DisplayString.GoToJeticosStore;
            if (!string.IsNullOrEmpty(licenseInfo.LinkText))
            {
                LicenseLinkText = licenseInfo.LinkText;
            }
            RaisePropertyChanged("LicenseLinkText");

            //
            // ID for Client Activation Status
            //
            LicenseActivationStatusInternal = licenseInfo.ActivationStatus;
            // Activation status is stored raw; LicenseActivationStatus localizes it when read.
            RaisePropertyChanged("LicenseActivationStatus");
            RaisePropertyChanged("LicenseIsActivationStatusDefined");
        }
        #endregion // Licensing

        #region Computer State

        /// <summary>
        /// Clears the view models.
        /// </summary>
        public void ClearViewModels()
        {
            // JobViewModels is cleared, and the task set view refreshed, before the flat
            // ViewModels list is emptied.
            JobViewModels.Clear();

            UpdateTaskSetsCollectionView();

            ViewModels.Clear();
        }

        /// <summary>
        /// Refreshes the computer state. The computer state is gathered from the unmanaged part.
        /// </summary>
        public virtual void RefreshComputerState()
        {
            // CheckDataSavingNeeded returns false for every input, so the refresh always goes
            // ahead.
            if (CheckDataSavingNeeded())
                return;

            // The first delegate resets the state and starts the session; the third raises
            // OperationInProgress and the progress flag.
            DebugLogger.Instance.Try(() =>
            {
                ClearViewModels();

                RaisePropertyChanged("IsSsdManagerAvailable");
                RaisePropertyChanged("IsTransparentWipingAvailable");
                RaisePropertyChanged("IsSwapFileEncryptionAvailable");
                // The wiping scheme list is marked unavailable until state is reloaded, while the
                // other three flags are only raised again.
                IsWipingSchemeListAvailable = false;
                RaisePropertyChanged("IsWipingSchemeListAvailable");

                // Cleared so neither a computer-state-only update nor a preview update is expected
                // when the session below begins.
                _isComputerStateOnlyExpected = false;
                _isPreviewComputerStateExpected = false;

                // Marks the state as not loaded before the session starts, so bindings show it as
                // pending.
                IsComputerStateLoaded = false;
                RaisePropertyChanged("IsComputerStateLoaded");

                //
                // Host...
                //
                BeginServiceModelSession();

                //
                // Update notifications...
                //
                IsComputerStateVisualDataUpdatingInProgress = true;

                // Notification view models are rebuilt under the view model's lock, and the
                // collection and unread flag are raised afterwards.
                Lock(() =>
                {
                    UpdateViewModelsNotification();
                });

                RaisePropertyChanged("NotificationViewModels");
                RaisePropertyChanged("IsAnyNotificationUnread");

            }, null, () =>
            {
                RaisePropertyChanged("OperationInProgress");
                RaisePropertyChanged("IsComputerStateVisualDataUpdatingInProgress");
            });
        }

        /// <summary>
        /// Volume brushes dictionary. Key: Volume's free space type and used type. Value: brush to be set to pie chart.
        /// </summary>
        public IDictionary<VolumeSpaceKind, Brush> VolumeDiagramBrushes { get; set; }

        /// <summary>
        /// View models for volumes.
        /// </summary>
        public ObservableCollection<VolumeViewModel> VolumeViewModels { get; set; }

        /// <summary>
        /// View models for history shortcuts.
        /// </summary>
        public ObservableCollection<HistoryShortcutViewModel> ShortcutInternetHistoryViewModels { get; set; }

        /// <summary>
        /// View models for history shortcuts.
        /// </summary>
        public ObservableCollection<HistoryShortcutViewModel> ShortcutLocalHistoryViewModels { get; set; }

        /// <summary>
        /// Gets or sets the drive elements view model.
        /// </summary>
        /// <value>
        /// The drive elements view model.
        /// </value>
        public DriveElementsTaskViewModel DriveElementsViewModel { get; set; }
        #endregion // Computer State

        #region View Model Helpers

        /// <summary>
        /// Gets the new view model id.
        /// </summary>
        /// <returns>New view model ID.</returns>
        public long GetNewViewModelId()
        {
            // The lock makes the increment and the read one step, so concurrent callers get
            // distinct IDs. Example: a last ID of 41 returns 42; at Int64.MaxValue it throws
            // instead of wrapping.
            lock (_lastNewViewModelIdLock)
            {
                if (_lastNewViewModelId < Int64.MaxValue)
                    _lastNewViewModelId++;
                else
                    throw new InvalidOperationException("Too many view models instantiated.");

                return _lastNewViewModelId;
            }
        }

        /// <summary>
        /// Scans ViewModels in order and returns the first one with a matching ViewModelId, or null
        /// when none matches.
        /// </summary>
        private IViewModel GetViewModelById(int viewModelId)
        {
            foreach (var viewModel in ViewModels)
            {
                if (viewModel.ViewModelId == viewModelId)
                {
                    return viewModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a new view model ID for a task set. Task set view models IDs are not continuous.
        /// </summary>
        /// <returns>The new task set view model ID.</returns>
        public long GetNewTaskSetViewModelId()
        {
            // Example: existing Ids 3 and 7 give 8, and an empty JobViewModels gives -1.
            long taskSetViewModelNewId = -1;
            if (JobViewModels.Count > 0)
                DebugLogger.Instance.Try(() =>
                {
                    // The second delegate passed to Try turns any exception it receives into an
                    // InvalidOperationException.
                    taskSetViewModelNewId = JobViewModels.Max(tsvm => tsvm.Id) + 1;
                }, (Exception ex) =>
                {
                    throw new InvalidOperationException("Too many task set view models instantiated");
                });

            return taskSetViewModelNewId;
        }

        /// <summary>
        /// Gets the task view model by ID.
        /// </summary>
        /// <param name="id">Task ID (primary key).</param>
        /// <returns>View model or <see langword="null"/>, if task was not found.</returns>
        public TaskSetViewModel GetTaskSetViewModelById(long id)
        {
            // Returns null when JobViewModels is null or no task set has the given Id.
            if (JobViewModels != null)
                foreach (TaskSetViewModel taskSetViewModel in JobViewModels)
                {
                    // The loop casts every job view model to TaskSetViewModel, so an element of
                    // another type throws InvalidCastException.
                    if (taskSetViewModel.Id == id)
                        return taskSetViewModel;
                }

            return null;
        }

        /// <summary>
        /// Updates the volume view models.
        /// </summary>
        public void UpdateViewModelsVolume()
        {
            // Builds fresh view models from the model's volumes, then combines them with the
            // current list through UpdatedConcatenate.
            var newVolumeViewModels = VolumeUtils.CreateVolumeViewModels(Model.ComputerState.Volumes, VolumeDiagramBrushes);
            var volumeViewModelsList = Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume.VolumeViewModel.UpdatedConcatenate(VolumeViewModels, newVolumeViewModels);

            // Replaced with an empty collection and raised before the refill, so bindings attach
            // to the new instance and see the added items through its change events.
            VolumeViewModels = new ObservableCollection<VolumeViewModel>();
            RaisePropertyChanged("VolumeViewModels");

            //
            // Not shown until rescan from menu.
            //
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                // Invoke is synchronous, so the list is filled before the loops below run. Network
                // volumes are kept only with an enterprise license.
                foreach (var newVolumeViewModel in volumeViewModelsList)
                {
                    // Only return network view models if Licensed Enterprise
                    // Otherwise return all...

                    if (LicenseIsEnterprise || !newVolumeViewModel.IsNetwork)
                    {
                        VolumeViewModels.Add(newVolumeViewModel);
                    }
                }
            }));

            // Copies wiped amounts from drive data onto the volume view models that were just
            // added.
            UpdateViewModelsVolumeFromDrives();

            foreach (var volumeViewModel in VolumeViewModels)
            {
                // Each volume gets a back reference to this view model and diagram items built
                // from the shared brushes.
                volumeViewModel.MainViewModel = this;
                volumeViewModel.ActualizeDiagramItems(VolumeDiagramBrushes);
            }

            RaisePropertyChanged("VolumeViewModels");
        }

        /// <summary>
        /// Updates the display properties of view models - when language is changed, or after max log ages change.
        /// </summary>
        public void UpdateViewModelsDisplayProperties()
        {
            // The whole refresh runs under this view model's lock.
            Lock(() =>
            {
                AppSettingsViewModel.UpdateLogFilesMaxAges();

                InitializeLicenseDisplay();

                //
                // Apply current license to UI.
                // This is called when the User Interface Culture is changed.
                //

                StartApplyCurrentLicense();

                // --------------------------------------------------------
                // Fetch single strings from Global.xml for LicenseHeading
                // Fetch single strings from Global.xml for LicenseDescription
                // Fetch single strings from Global.xml for LicenseLinkText
                // Fetch single strings from Global.xml for LicenseButtonText
                //
                RaisePropertyChanged("LicenseHeadingDisplay");
                RaisePropertyChanged("LicenseDescription");
                RaisePropertyChanged("LicenseLinkText");
                RaisePropertyChanged("LicenseButtonText");

                // Drive elements are rebuilt with false and raised, then task sets are refreshed.
                UpdateViewModelsDrive(false);
                RaisePropertyChanged("DriveElementsViewModel");

                UpdateViewModelsTaskSet();
            });
        }

        private void UpdateViewModelsVolumeFromDrives()
        {
            // Null drive lists and null volume lists are skipped without error.
            if (Model.ComputerState.Drives != null)
            {
                foreach (var drive in Model.ComputerState.Drives)
                {
                    if (drive.VolumeInfos != null)
                    {
                        foreach (var volumeInfo in drive.VolumeInfos)
                        {
                            if (volumeInfo.MountPoint != null)
                            {
                                // Matching is by substring: the first volume view model whose
                                // mount point occurs within the drive volume's mount point.
                                // Example: a drive volume mounted at C:\ matches a view model with
                                // C:\.
                                var foundVolumeViewModel = VolumeViewModels.FirstOrDefault(vvm => volumeInfo.MountPoint.Contains(vvm.MountPoint));
                                // Invalid volume view models are left unchanged even when they
                                // match.
                                if ((foundVolumeViewModel != null) && (!foundVolumeViewModel.IsInvalid))
                                {
                                    if (volumeInfo.WipedData != null)
                                    {
                                        // WipedData is nullable; only present values set WipedMb,
                                        // computed by dividing the byte count by
                                        // ByteUtils.BytesInMegabyte.
                                        foundVolumeViewModel.WipedMb = volumeInfo.WipedData.Value / ByteUtils.BytesInMegabyte;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion // View Model Helpers

        #endregion // Public Interface
    }
}
