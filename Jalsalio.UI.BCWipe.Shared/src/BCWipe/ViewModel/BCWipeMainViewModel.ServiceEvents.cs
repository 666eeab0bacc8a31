/*
 * Reacts to events from the service model: pipe connection errors, non-working-state notices and
 * received packets. It also rebuilds the filtered, sorted view of the job list. A pipe connect
 * error that arrives before the model has been requested successfully tries to recover. An
 * administrator gets one service stop and start, after which RequestComputerStateWithPreview is
 * queued to run again. Other users get an elevated restart. Later connect errors only show in-view
 * messages. Several fields persist across calls: _isModelSuccessfullyRequested,
 * _isPreviewComputerStateExpected, _serviceStartAttempts and _lastPipeWorkerErrorTime. Received
 * packets are handed to ProcessDalObject on a background task.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.WPF.Application;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public partial class BCWipeMainViewModel : BaseMainViewModel
    {
        #region Commands

        /// <summary>
        /// Replaces TaskSetViewModelsView with a new view over JobViewModels. Invoke is
        /// synchronous, so the caller waits until the dispatcher has run the lambda at Background
        /// priority. If Application.Current is null, nothing happens and the old view stays.
        /// </summary>
        public void ReinitTaskSetViewModelsView()
        {
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => {
                TaskSetViewModelsView = new CollectionViewSource { Source = JobViewModels }.View;

                // The filter hides deleted or undisplayed task sets and the two special task sets
                // held in ComputerState. When either special task set is null, the lifted
                // comparison against the null Id is true, so that condition excludes nothing.
                TaskSetViewModelsView.Filter = obj => {
                    if (obj is TaskSetViewModel taskSetViewModel)
                    {
                        return taskSetViewModel.IsDisplayed && taskSetViewModel.Status != TaskSetStatus.Deleted && 
                            taskSetViewModel.Id != Model.ComputerState.TaskSetTransparentWiping?.Id &&
                            taskSetViewModel.Id != Model.ComputerState.TaskSetSwapFileEncryption?.Id;
                    }
                    // Items that are not TaskSetViewModel instances never appear in the view.
                    return false;
                };
                // Newest assigned first. The sort goes through the string property name, so it
                // must match the property on the items.
                TaskSetViewModelsView.SortDescriptions.Add(new SortDescription("AssignedDate", ListSortDirection.Descending));
            }));
        }

        #endregion

        #region Methods


        /// <summary>
        /// Flips the value and raises the change, then restores it and raises again. Bindings
        /// therefore see a change even when the value is the same, and the property ends with its
        /// original value.
        /// </summary>
        private void RaiseIsComputerStateLoadedChanged()
        {
            bool isComputerStateLoaded = IsComputerStateLoaded;
            IsComputerStateLoaded = !isComputerStateLoaded;
            RaisePropertyChanged(nameof(IsComputerStateLoaded));
            IsComputerStateLoaded = isComputerStateLoaded;
            RaisePropertyChanged(nameof(IsComputerStateLoaded));
        }

        /// <summary>
        /// Clears and then restores the selection, raising the change each time, so views bound to
        /// the selected job rebuild their content.
        /// </summary>
        private void InitiateUIRedraw()
        {
            // necessary to redraw the computer resources for an already opened job
            JobViewModel selectedJobViewModel = SelectedJobViewModel;
            SelectedJobViewModel = null;
            RaisePropertyChanged(nameof(SelectedJobViewModel));
            // Blocks the calling thread for 50 ms between the two notifications, which freezes the
            // UI briefly when called on the dispatcher thread.
            System.Threading.Thread.Sleep(50);
            SelectedJobViewModel = selectedJobViewModel;
            RaisePropertyChanged(nameof(SelectedJobViewModel));
        }

        /// <summary>
        /// Handles pipe worker failures. What happens depends on whether the model has already been
        /// requested successfully, on admin rights, and on the debug registry switch.
        /// </summary>
        private void ServiceModel_PipeWorkerError(PipeWorkerErrorEventArgs error)
        {
            if (IsSetupTest)
            {
                // we are in the installer setup test sequence, we expect this behavior
                return;
            }

            // Only connect errors get recovery or messages; any other error object is logged and
            // rethrown as a CommunicationException.
            if (error.Object is PipeConnectErrorEventArgs pipeConnectErrorEventArgs)
            {
                // Before a successful request, a connect failure is treated as a sign that the
                // service itself needs starting.
                if (!_isModelSuccessfullyRequested)
                {
                    // variable SkipServiceStart is normally for debugging the gui, where service is launched from command line manually
                    bool skipServiceStart = false;
                    try
                    {
                        // Reads the 64-bit view of HKLM. An empty value leaves skipServiceStart
                        // false, and an ArgumentException is logged and also leaves it false.
                        byte[] value = RegistryBase.GetValueDataBinary("SOFTWARE\\WOW6432Node\\Jalsalio\\BCWipe\\Service\\Debug", "SkipServiceStart", RegistryHive.LocalMachine, RegistryView.Registry64);
                        if (value.Length > 0)
                        {
                            // Any value that converts to a positive integer skips the service
                            // start attempt.
                            skipServiceStart = ByteUtils.ToInt(value) > 0;
                        }
                    }
                    catch (ArgumentException ex)
					{
                        // The failed read only costs the debug switch; recovery continues as if it
                        // were off.
                        DebugLogger.Instance.Log(ex, false, DebugLogger.LogLevel.Error);
					}

                    // Recovery runs only when the switch is off and a preview computer state is
                    // expected; otherwise the throttled message branch below runs.
                    if (!skipServiceStart && _isPreviewComputerStateExpected)
                    {
                        // Admins stop and start the service directly; other users go through an
                        // elevated restart.
                        if (UserIdentities.HasCurrentUserAdminRole())
                        {
                            // our limit to start service
                            if (_serviceStartAttempts >= 1)
                            {
                                // The counter becomes 1 after the first start attempt, so the next
                                // connect error before a successful request ends here with a
                                // dialog and an exception.
                                DebugLogger.Instance.Log("BCWipe service could not start after several attempts", DebugLogger.LogLevel.Error);

                                MessageBox.Show(
                                    DisplayString.ErrorBCWipeServiceCouldNotStart,
                                    DisplayString.BCWipe,
                                    MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly);

                                // The exception escapes this handler to whatever raised the event.
                                throw new SoftwareException("BCWipe Task Manager service could not start after several attempts");
                            }

                            // start service as admin and try our chance again
                            string executablePath = Path.Combine(BCWipeSharedSoftware.DirectoryInfoJalsalioBCWipe.FullName, "BCWipeSvc.exe");

                            // The service executable must exist in the product directory before
                            // the stop and start commands run.
                            if (FileSystem.FileExists(executablePath) == false)
                            {
                                DebugLogger.Instance.Log("File not found: " + executablePath, DebugLogger.LogLevel.Error);

                                MessageBox.Show(
                                    DisplayString.ErrorBCWipeServiceCouldNotStart,
                                    DisplayString.BCWipe,
                                    MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly);

                                throw new SoftwareException("BCWipe Task Manager service executable file not found");
                            }

                            {
                                // ignore error if it fails (maybe it's not running already)...
                                DebugLogger.Instance.Try(() =>
                                {
                                    // The stop may fail if the service is not running; the handler
                                    // only logs. The sleep inside the same lambda gives the
                                    // service up to TimeoutServiceStartMs to exit.
                                    FileSystem.ExecuteCommandLine("net stop BCWipeSvc", "");
                                    // wait service to exit, but only until a safe timeout is reached
                                    System.Threading.Thread.Sleep(TimeoutServiceStartMs);
                                },
                                    (Exception ex) =>
                                    {
                                        DebugLogger.Instance.Log("Failed stopping Task Manager service - might be already stopped", DebugLogger.LogLevel.Error);
                                        return true;
                                    }, null, DebugLogger.LogLevel.Error);

                                // The exception is captured in the handler so it can be rethrown
                                // below, wrapped, outside the Try call.
                                Exception exceptionThrown = null;
                                bool started = false;
                                DebugLogger.Instance.Try(() =>
                                {
                                    // The counter is raised before the command runs, so a start
                                    // that throws still counts as an attempt.
                                    _serviceStartAttempts++;
                                    started = FileSystem.ExecuteCommandLine("net start BCWipeSvc", "");
                                },
                                    (ex) =>
                                    {
                                        exceptionThrown = ex;
                                        MessageBox.Show(
                                            DisplayString.ErrorBCWipeServiceCouldNotStart,
                                            DisplayString.BCWipe,
                                            MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly);
                                        return true;
                                    }, null, DebugLogger.LogLevel.Error);

                                // A failed start has already shown its dialog in the handler, so
                                // here it only becomes a SoftwareException.
                                if (exceptionThrown != null)
                                {
                                    throw new SoftwareException("Failed starting BCWipe Task Manager", exceptionThrown);
                                }

                                // The registry trigger is cleared and set again only when net
                                // start reported success.
                                if (started)
                                {
                                    BCWipeRegistry.Triggers.ClearServiceStartInitiated();
                                    BCWipeRegistry.Triggers.SetServiceStartInitiated();
                                }

                                // and after our service starts...
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    // give the service a chance to update its controls
                                    System.Threading.Thread.Sleep(TimeoutServiceStartMs);
                                    // retry
                                    RequestComputerStateWithPreview(false);
                                }));
                            }
                            // The retry was queued with BeginInvoke and runs later on the UI
                            // thread, where its sleep blocks the dispatcher for
                            // TimeoutServiceStartMs. This handler returns without throwing.
                            return;
                        }
                        else
                        {
                            // Whether or not the elevated restart launches, this instance throws
                            // below; the dialog appears only when the launch fails.
                            if (!((UIApp)Application.Current).RestartAsAdministrator(""))
                            {
                                // Logs the entry assembly path, the executable the elevated
                                // restart was meant to launch.
                                DebugLogger.Instance.Log("Failed to start file " + Assembly.GetEntryAssembly().Location + " as administrator", DebugLogger.LogLevel.Error);
                                MessageBox.Show(
                                    DisplayString.ErrorBCWipeServiceCouldNotStart,
                                    DisplayString.BCWipe,
                                    MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                            }
                            throw new SoftwareException("Task Manager service start rights elevation was refused");
                        }
                    }
                    else
                    {
                        // Throttles messages to one per 5000 ms. For example, errors at 0 s and 3
                        // s show one message, while an error at 6 s shows another, because the
                        // timestamp moves only when a message passes.
                        if (!((DateTime.Now - _lastPipeWorkerErrorTime).TotalMilliseconds > 5000))
                        {
                            return;
                        }

                        _lastPipeWorkerErrorTime = DateTime.Now;
                        if (pipeConnectErrorEventArgs.Reason == PipeConnectErrorEventArgs.ErrorReason.TriesExceeded)
                        {
                            DebugLogger.Instance.Log("Pipe connect error - tries exceeded", DebugLogger.LogLevel.Error);
                            RaiseViewMessageNeededError(DisplayString.ErrorCommunicatingService1 + " " + StringUtils.CapitalizeStart(DisplayString.TriesExceeded) + ".", TimeoutViewInitMs, false);
                        }
                        else
                        {
                            DebugLogger.Instance.Log("Pipe connect error - general reason", DebugLogger.LogLevel.Error);
                            RaiseViewMessageNeededError(DisplayString.ErrorCommunicatingService1, TimeoutViewInitMs, false);
                        }
                    }

                    // Reached after the throttled message branch; it ends the handler with an
                    // exception carrying the error text.
                    throw new SoftwareException("Pipe worker error (" + pipeConnectErrorEventArgs.Message + ") encountered (" + error.Object + ")");
                }

                // Once the model has been requested successfully, connect errors only show a
                // message, with no throttle and no exception.
                if (pipeConnectErrorEventArgs.Reason == PipeConnectErrorEventArgs.ErrorReason.TriesExceeded)
                {
                    DebugLogger.Instance.Log("Pipe connect error - tries exceeded", DebugLogger.LogLevel.Error);
                    RaiseViewMessageNeededError(DisplayString.ErrorCommunicatingService1 + " " + StringUtils.CapitalizeStart(DisplayString.TriesExceeded) + ".", TimeoutViewInitMs, false);
                }
                else
                {
                    DebugLogger.Instance.Log("Pipe connect error", DebugLogger.LogLevel.Error);
                    RaiseViewMessageNeededError(DisplayString.ErrorCommunicatingService1, TimeoutViewInitMs, false);
                }
                
            }
            else
            {
                DebugLogger.Instance.Log("BCWipe Task Manager service pipe worker error", DebugLogger.LogLevel.Error);
                throw new CommunicationException("BCWipe Task Manager service pipe worker error");
            }
        }


        /// <summary>
        /// Logs before the setup-test check, so the installer test still leaves a log entry.
        /// </summary>
        private void ServiceModel_NonWorkingState(NonWorkingStateEventArgs eventArgs)
        {
            DebugLogger.Instance.Log("Service model is not in the appropriate working state. " + eventArgs.Message, DebugLogger.LogLevel.Error);

            if (IsSetupTest)
            { 
                // we are in the installer test sequence, we expect this behavior
                return;
            }

            // An invalid license gets nothing beyond the log entry above.
            if (eventArgs.Reason == NonWorkingStateEventArgs.NonWorkingStateReason.InvalidLicense)
            {
                // nothing to do for an invalid license
            }
            else if (eventArgs.Reason == NonWorkingStateEventArgs.NonWorkingStateReason.InvalidJsonReceived)
            {
                // If the service already initialized the data layer, the view shows an error;
                // otherwise the app cannot continue, so shutdown is forced and a blocking dialog
                // is shown.
                if (Model.IsDalInitializedByService)
                {
                    RaiseViewMessageNeededError(DisplayString.UnexpectedTMResponse);
                }
                else
                {
                    eventArgs.ShutdownRequired = true;
                    DebugLogger.Instance.Log("BCWipe service non-working state - unexpected response", DebugLogger.LogLevel.Error);

                    MessageBox.Show(
                        DisplayString.UnexpectedTMResponse,
                        DisplayString.BCWipe,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                // ShutdownRequired can also arrive already set from the sender. ExitApp is used
                // here, while the other branch calls Environment.Exit.
                if (eventArgs.ShutdownRequired)
                {
                    ((UIApp)Application.Current).ExitApp();
                }
                else
                {
                    // Refreshes bindings on OperationInProgress so the view can leave its busy
                    // state.
                    RaisePropertyChanged(nameof(OperationInProgress));
                }
            }
            else
            {
                // Any other reason shows the generic wrong-state message.
                RaiseViewMessageNeededError(DisplayString.ErrorBCWipeNotInTheCorrectState);

                if (eventArgs.ShutdownRequired)
                {
                    // Ends the process at once with exit code 0.
                    Environment.Exit(0);
                }
                else
                {
                    RaisePropertyChanged(nameof(OperationInProgress));
                }
            }
        }

        

        /// <summary>
        /// Returns true for an elements task that has a non-null Elements list, and for any files
        /// task even when its Elements is null. The result is true even when no view model matches
        /// taskSetId; other task kinds return false.
        /// </summary>
        private bool UpdateTaskViewModelElementsFrom(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task task, long taskSetId)
        {
            bool processSuccessful = false;

            if (task.IsElementsTask)
            {
                // The task is wrapped to read its type and elements.
                ElementsTask elementsTask = new ElementsTask(task);

                if (elementsTask.Elements != null)
                {
                    TaskSetViewModel viewModel = GetTaskSetViewModelById(taskSetId);
                    if (viewModel != null)
                    {
                        // The new state carries the task set id, task type and elements, and goes
                        // to the matching view model's ProcessDalObject.
                        TaskState newComputerResources = new TaskState
                                             {
                                                 TaskSetId = taskSetId,
                                                 TaskType = elementsTask.Type,
                                                 MetaElements = elementsTask.Elements
                                             };

                        viewModel.ProcessDalObject(newComputerResources);
                    }

                    processSuccessful = true;
                }
            }
            else if (task.IsFilesTask)
            {
                // Files tasks skip the null check on Elements, so a null list is passed on as is.
                ElementsTask elementsTask = new ElementsTask(task);

                TaskSetViewModel viewModel = GetTaskSetViewModelById(taskSetId);
                if (viewModel != null)
                {
                    TaskState newComputerResources = new TaskState
                                         {
                                             TaskSetId = taskSetId,
                                             TaskType = elementsTask.Type,
                                             MetaElements = elementsTask.Elements
                                         };

                    viewModel.ProcessDalObject(newComputerResources);
                }

                processSuccessful = true;
            }

            return processSuccessful;

        }
        
        private void ServiceModel_PacketReceived(PacketReceivedEventArgs args)
        {
            // args?.Object passes null when args is null. The task is neither awaited nor kept, so
            // this handler returns at once and ProcessDalObject runs on a pool thread alongside
            // the UI thread.
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() => { ProcessDalObject(args?.Object); } );
            task.Start();
        }

        #endregion
    }
}
