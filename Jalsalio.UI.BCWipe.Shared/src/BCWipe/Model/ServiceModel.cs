using System;
using System.Collections.Generic;
using System.Linq;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using System.Reflection;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event;
using System.Threading;
using System.Windows;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model
{
    public class ServiceModel : BaseModel, IDisposable
    {
        #region Constants

        /// <summary>
        /// This suffix is added to the read pipe name only for the privacy guard client. Other
        /// clients use the unsuffixed name.
        /// </summary>
        private const string ReadPipeNamePostfixPrivacyGuard = "_privacyGuard";

        #endregion

        #region Fields

        private TaskManagerPipeWorker _pipeWorker;
        private System.Threading.Tasks.Task _parseTask;
        private Queue<string> _receivedStrings;
        private Queue<Request> _requests;
        private bool _isParseTaskStopRequested;
        private object _receivedStringsLock = new object();

        /// <summary>
        /// Lock object guarding model data
        /// </summary>
        public object ModelLock = new object();

        #endregion

        #region Data structures
        public delegate void PacketReceivedDelegate(PacketReceivedEventArgs packetReceived);
        public delegate void PipeWorkerErrorDelegate(PipeWorkerErrorEventArgs packetReceived);
        public delegate void NonWorkingStateDelegate(NonWorkingStateEventArgs eventArgs);

        /// <summary>
        /// Type of entity to request
        /// </summary>
        public enum EntityType
        {
            ComputerState = 1,
            TaskSet = 2,
            WipingSchemes = 3,
            TransparentWiping = 4,
            SwapFileEncryption = 5,
            ApplicationSettings = 6,
            RegistryForHistory = 7,
            TaskNextExecutionTime = 8,
            ReservedSpace = 9,
            EstimatedTime = 10
        }

        /// <summary>
        /// Type of request to track
        /// </summary>
        public enum RequestType
        {
            Undefined = 0,
            Deleting = 1,
            Starting = 2,
            Stopping = 3,
            Requesting = 4,
            Saving = 5,
            Searching = 6,
            Retrieving = 7,
            Calculating = 8
        }
        #endregion

        #region Events
        public event PipeWorkerErrorDelegate PipeWorkerError;
        public event PacketReceivedDelegate PacketReceived;
        public event NonWorkingStateDelegate NonWorkingState;

        #endregion

        #region Properties

        /// <summary>
        /// Tracker for requests and responses from the service according to what was
        /// requested and elapsed response timeouts
        /// </summary>
        public RequestTracker RequestTracker { get; private set; }

        /// <summary>
        /// State of service when time of request
        /// </summary>
        public ComputerState ComputerState { get; private set; }

        /// <summary>
        /// Application settings
        /// </summary>
        public AppSettings AppSettings { get; private set; }

        /// <summary>
        /// Indicates whether service has exited or not
        /// </summary>
        public bool IsServiceExited { get; private set; }
        #endregion

        #region Initialization & Deinitialization

        /// <summary>
        /// Constructs new service model
        /// </summary>
        public ServiceModel(bool doNotTrack = false, bool isForPrivacyGuard = false)
        {
            string readPipeNamePostfix = isForPrivacyGuard ? ReadPipeNamePostfixPrivacyGuard : string.Empty;
            _pipeWorker = new TaskManagerPipeWorker(readPipeNamePostfix);
            ComputerState = new ComputerState();
            AppSettings = new AppSettings();
            // Empty handlers let these events be raised without a null check.
            PacketReceived = delegate { };
            NonWorkingState = delegate { };
            _receivedStrings = new Queue<string>();

            // The worker was just created, so this check only guards against the constructor above
            // having produced null.
            if (_pipeWorker != null)
            {
                _pipeWorker.PipeConnectError += PipeWorker_PipeConnectError;
                _pipeWorker.PipeDataReceived += PipeWorker_PipeDataReceived;
            }

            // The parse loop starts before _requests exists and before any data can arrive.
            // Received strings are queued until it runs.
            _parseTask = new System.Threading.Tasks.Task(ParseTaskMethod);
            _parseTask.Start();

            _requests = new Queue<Request>();

            // With doNotTrack set, RequestTracker stays null. That is why every tracker call uses
            // ?. and no timeouts or defaults are ever raised.
            if (!doNotTrack)
            {
                RequestTracker = new RequestTracker(_requests);
                RequestTracker.TimeoutElapsed += _requestsTracker_TimeoutElapsed;
                RequestTracker.FatalTimeoutElapsed += RequestTracker_FatalTimeoutElapsed;
            }
        }

        /// <summary>
        /// A critical request that hits the fatal timeout puts the client into a non-working state.
        /// Any other request yields a packet with null content, so listeners stop waiting.
        /// </summary>
        private void RequestTracker_FatalTimeoutElapsed(TimeoutElapsedEventArgs packetReceived)
        {
            if (packetReceived.Request.IsCritical)
            {
                NonWorkingState(new NonWorkingStateEventArgs(true));
            }
            else
            {
                PacketReceived?.Invoke(new PacketReceivedEventArgs(null));
            }
        }

        /// <summary>
        /// Deconstructs service model
        /// </summary>
        ~ServiceModel()
        {
            // The finalizer repeats the Dispose steps. The stop flag makes the parse loop exit at
            // its next check.
            _isParseTaskStopRequested = true;
            try { _parseTask.Dispose(); } catch { }
            _pipeWorker?.Dispose();
        }

        #endregion

        #region Disposable pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        /// <summary>
        /// Disposal runs once. Calls after the first do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The flag is set before disposing the task, so the loop exits on its own.
                    _isParseTaskStopRequested = true;
                    // Task.Dispose throws while the task is still running. The exception is
                    // swallowed, so disposal continues to the pipe worker.
                    try { _parseTask.Dispose(); } catch { }
                    _pipeWorker?.Dispose();
                }

                disposed = true;
            }
        }

        #endregion

        #region Request tracker

        /// <summary>
        /// Only ComputerState and WipingSchemes timeouts get a substitute default packet. Other
        /// entity types produce nothing on a normal timeout.
        /// </summary>
        private void _requestsTracker_TimeoutElapsed(TimeoutElapsedEventArgs args)
        {
            if (args.Request.Info.EntityType is EntityType type)
            {
                if (type == EntityType.ComputerState)
                {
                    // provide default computer state
                    PacketReceived?.Invoke(new PacketReceivedEventArgs(ComputerState.Default));
                }
                else if (type == EntityType.WipingSchemes)
                {
                    // provide timeout on WipingSchemeEvent
                    PacketReceived?.Invoke(new PacketReceivedEventArgs(WipingSchemeEvent.Default));
                }
            }
        }
        #endregion
        /// <summary>
        /// Sends delete task set event; adds request to tracker.
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="taskSetId">Id of task set to delete</param>
        public void SendDeleteTaskSet(long eventId, long taskSetId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            ev.EventName = EventName.DeleteTaskSet;

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Deleting,
                EntityType = (object)EntityType.TaskSet,
                EntityName = String.Format("{0}", taskSetId)
            };

            // The tracker key is derived from eventId. A reply carrying the same event id clears
            // it in ParsePacket.
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Starts task set event sending event which initializes task set and pass tasks execution to service. Adds request to tracker.
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="taskSetId">Id of task set to initialize</param>
        public void SendStartTaskSetEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            ev.EventName = EventName.StartTaskSet;

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Starting,
                EntityType = (object)EntityType.TaskSet,
                EntityName = String.Format("{0}", taskSetId)
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends stop task set event, so task set that is being executed will stop; adds request to tracker
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="taskSetId">Id of task set to stop</param>
        public void SendStopTaskSetEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            ev.EventName = EventName.StopTaskSet;

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Stopping,
                EntityType = (object)EntityType.TaskSet,
                EntityName = String.Format("{0}", taskSetId)
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends StatusLogOn event - by this events service will start doing own changes of computer state - 
        /// computer state appearance probably will change for other triggers (callback on computer filesystem change, etc)
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="isCritical">Indicates whether this request is critical and client app should exit if response timeout elapsed.</param>
        public void SendStatusLogOnEvent(long eventId, bool isCritical = false)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                EventName = EventName.StatusLogOn,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = -1,
                MessageType = 0
            };

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());
            // The tracker is cleared after the log-on is written, so requests pending from before
            // the log-on no longer time out or raise defaults.
            RequestTracker?.Clear();

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Requesting,
                EntityType = (object)EntityType.ComputerState,
                EntityName = null
            };

            // Only this request passes isCritical. A fatal timeout on it leads to NonWorkingState.
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info, isCritical));
        }

        /// <summary>
        /// Sends detailed LogOn event to service - service will identify this event as a subscription
        /// on all of the progress elements and may send big messages - containing data of every task in
        /// storage report or with some transient progress information. Such information should be
        /// received in progress messagesm, while reponse on this request shall contain information
        /// of task set state (is it being executed?)
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="taskSetId">Id of task set to send detailed event about (otherwise it does not make sense)</param>
        public void SendDetailedLogOnEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                EventName = EventName.DetailedLogOn,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());
        }

        /// <summary>
        /// Sends detailed LogOff event to service - service will identify this event as a cancel on subscription
        /// on all of the progress elements
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="taskSetId">Id of task set to cancel detailed event about (otherwise it does not make sense)</param>
        public void SendDetailedLogOffEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                EventName = EventName.DetailedLogOff,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());
        }

        /// <summary>
        /// Sends EditModeOn event to service - service should set internal flags so state will not be sent
        /// to this GUI client while it is in edit mode - however this client will receive transient info about
        /// progress
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="taskSetId">Id of task set to ignore state events for (otherwise it does not make sense)</param>
        public void SendEditModeOnEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                EventName = EventName.EditModeOn,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());
        }

        /// <summary>
        /// Sends EditModeOff event to service - service should restore internal flags so state will be
        /// sent to this GUI client again
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="taskSetId">Id of task set to stop ignore events for (otherwise it does not make sense)</param>
        public void SendEditModeOffEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                EventName = EventName.EditModeOff,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());
        }

        /// <summary>
        /// Sends event "PrivacyGuardModeOn"
        /// </summary>
        /// <param name="eventId">Event Id</param>
        public void SendPrivacyGuardModeOnEvent(long eventId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                EventName = EventName.PrivacyGuardModeOn,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0
            };

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());
        }

        /// <summary>
        /// Sends event "PrivacyGuardModeOff"
        /// </summary>
        /// <param name="eventId">Event Id</param>
        public void SendPrivacyGuardModeOffEvent(long eventId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                EventName = EventName.PrivacyGuardModeOff,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0
            };

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());
        }

        /// <summary>
        /// Sends WipingSchemeEvent to request wiping schemes information; provides main user name and local system user
        /// name as well
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        public void SendRequestWipingSchemes(long eventId)
        {
            // Unlike the other senders, this one has no null check on the pipe worker.
            var ev = new WipingSchemeEvent()
            {
                EventId = eventId,
                Date = DateTime.Now,
                EventName = WipingSchemeEventType.GetAllSchemes
            };

            if (ComputerState == null)
            {
                throw new InvalidOperationException("Computer state is null - unable to request wiping schemes");
            }

            // Without a current user, nothing is sent or tracked and the caller gets no reply or
            // timeout.
            if (ComputerState.CurrentUser != null)
            {
                var mainUserID = ComputerState.CurrentUser.Clone();
                mainUserID.IsIdOnlySerialization = true; // main user level id should be only sent

                ev.AddUser(mainUserID);

                // LocalUser is cloned without a null check, so it must be set whenever CurrentUser
                // is.
                var localSystemUser = ComputerState.LocalUser.Clone();
                localSystemUser.IsIdOnlySerialization = true;

                ev.AddUser(localSystemUser);

                _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());

                Request.Information info = new Request.Information()
                {
                    Type = (object)RequestType.Requesting,
                    EntityType = (object)EntityType.WipingSchemes,
                    EntityName = null
                };

                RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
            }
        }

        /// <summary>
        /// Sends StatusLogOff event to service - this means that GUI does not need to "listen"
        /// progress elements or state while it is not in foreground mode
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="taskSetId">Id of task set to log off on; -1 will send packet without task set id</param>
        public void SendStatusLogOffEvent(long eventId, long taskSetId = -1)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                EventName = EventName.StatusLogOff,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0
            };

            // -1 means no task set, and TaskSetId is then left unset in the packet.
            if (taskSetId != -1)
            {
                ev.TaskSetId = taskSetId;
            }

            // make packet object to serialize to JSON format and send it on appropriate server
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());
        }

        /// <summary>
        /// Sends ComputerState to save TransparentWiping task set in it; sends new task set, not complete computer state of user or disk
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="task">Modified task (as wiping task)</param>
        public void SendSaveTransparentWiping(long eventId, Task task, TaskSetOptions options)
        {
            TaskSet taskSet = null;
            // Only the first transparent wiping task set is used. If there is none, the method
            // throws before anything is sent.
            var taskSets = ComputerState.LocalUser.GetTaskSets(TaskType.TransparentWiping);
            if (taskSets != null && taskSets.Length > 0)
            {
                // it should be only one task set of this type
                taskSet = taskSets[0];
            }
            else
            {
                throw new InvalidOperationException("No transparent wiping task set exists of Local user");
            }

            TaskSet newTaskSet = new TaskSet();
            newTaskSet.Id = taskSet.Id;
            newTaskSet.DisplayName = taskSet.DisplayName;

            // Options and task are cloned, so later edits by the caller do not change the packet.
            newTaskSet.Options = options.Clone();
            newTaskSet.AddTask(task.Clone());

            // see that it is clone
            User localUser = new User(ComputerState.LocalUser.Id);
            localUser.AddTaskSet(newTaskSet);

            // The packet is a new ComputerState holding only the changed task set, not the model's
            // full state.
            ComputerState computerState = new ComputerState();
            computerState.EventId = eventId;
            computerState.Type = ComputerStateType.SaveTask;
            computerState.AddUser(localUser);

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(computerState).ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Saving,
                EntityType = (object)EntityType.TransparentWiping,
                EntityName = null
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends ComputerState to save SwapFileEncryption task set in it; sends new task set, not complete computer state of user or disk
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="task">Modified task (as encryption task)</param>
        public void SendSaveSwapFileEncryption(long eventId, Task task)
        {
            TaskSet taskSet = null;
            var taskSets = ComputerState.LocalUser.GetTaskSets(TaskType.SwapFileEncryption);
            if (taskSets != null && taskSets.Length > 0)
            {
                // it should be only one task set of this type
                taskSet = taskSets[0];
            }
            else
            {
                throw new InvalidOperationException("No swap file encryption task set exists of Local user");
            }

            TaskSet newTaskSet = new TaskSet();
            newTaskSet.Id = taskSet.Id;
            newTaskSet.DisplayName = taskSet.DisplayName;

            // Options are sent as null, and the task itself is added without cloning.
            newTaskSet.Options = null;
            newTaskSet.AddTask(task);

            // see that it is clone
            User localUser = new User(ComputerState.LocalUser.Id);
            localUser.AddTaskSet(newTaskSet);

            ComputerState computerState = new ComputerState();
            computerState.EventId = eventId;
            computerState.Type = ComputerStateType.SaveTask;
            computerState.AddUser(localUser);

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(computerState).ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Saving,
                EntityType = (object)EntityType.SwapFileEncryption,
                EntityName = null
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends ComputerState to save task set in it; sends new task set, not complete computer state of user or disk
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="taskSet">Modified task set</param>
        public void SendSaveTaskSet(long eventId, TaskSet taskSet)
        {
            // see that it is clone
            User currentUser = new User(ComputerState.CurrentUser.Id);
            // The task set is added as given, without a clone.
            currentUser.AddTaskSet(taskSet);

            ComputerState computerState = new ComputerState();
            computerState.EventId = eventId;
            computerState.Type = ComputerStateType.SaveTask;
            computerState.AddUser(currentUser);

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(computerState).ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Saving,
                EntityType = (object)EntityType.TaskSet,
                EntityName = String.Format("{0}", taskSet.Id)
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends AppSettingsEvent to save application settings in it; sends app settings DAL object
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="appSettings">Modified application settings</param>
        public void SendAppSettingsSaveEvent(long eventId, AppSettings appSettings)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            // make packet object to serialize to JSON format (left curve brace) and send it on appropriate server
            var guiPacket = new BCWipeGUIPacket(
                new AppSettingsEvent()
                {
                    EventName = EventName.AppSettingsSave,
                    Id = eventId,
                    UserId = UserUtils.GetCurrentUserSID(),
                    MessageType = 0,
                    AppSettingsStructure = appSettings
                });

            _pipeWorker.WriteMessage(guiPacket.ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Saving,
                EntityType = (object)EntityType.ApplicationSettings,
                EntityName = null
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends SearchRegistryHistory event to search Registry for History for the given task set
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="taskSetId">ID of task set to use to populate registry keys</param>
        public void SendSearchRegistryHistoryEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            var ev = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event()
            {
                EventName = EventName.SearchRegistryHistory,
                Id = eventId,
                TaskSetId = taskSetId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0
            };

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(ev).ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Searching,
                EntityType = (object)EntityType.RegistryForHistory,
                EntityName = null
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends NextExecutionTimeEvent to get next execution time for task
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="schedule">Schedule to use to calculate next execution time</param>
        public void SendNextExecutionTimeEvent(long eventId, Schedule schedule)
        {
            if (_pipeWorker == null)
            {
                return;
            }

            // The schedule is cloned before sending, so the caller's copy stays separate from the
            // packet.
            Schedule newSchedule = schedule.Clone();
            BCWipeGUIPacket guiPacket = new BCWipeGUIPacket(
                new NextExecutionTimeEvent()
                {
                    EventName = EventName.NextExecutionTime,
                    Id = eventId,
                    UserId = UserUtils.GetCurrentUserSID(),
                    MessageType = 0,
                    AuxNextExecutionTimeStructure = new NextExecutionTime()
                    {
                        Schedule = newSchedule
                    }
                });

            _pipeWorker.WriteMessage(guiPacket.ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Calculating,
                EntityType = (object)EntityType.TaskNextExecutionTime,
                EntityName = null
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends ReservedSpaceEvent to check reserved space for volumes
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="volumes">Volumes to check space for</param>
        public void SendReservedSpaceEvent(long eventId, IList<Volume> volumes)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            // Volumes are cloned one by one. A null list throws here before anything is sent.
            IList<Volume> newVolumes = new List<Volume>();
            foreach (var volume in volumes)
            {
                newVolumes.Add(volume.Clone());
            }

            BCWipeGUIPacket guiPacket = new BCWipeGUIPacket(
                new ReservedSpaceEvent()
                {
                    EventName = EventName.ReservedSpace,
                    Id = eventId,
                    UserId = UserUtils.GetCurrentUserSID(),
                    MessageType = 0,
                    AuxReservedSpaceStructure = new ReservedSpace()
                    {
                        Volumes = newVolumes
                    }
                });

            _pipeWorker.WriteMessage(guiPacket.ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Saving,
                EntityType = (object)EntityType.ReservedSpace,
                EntityName = null
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends AppSettingsEvent to get application settings from service
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        public void SendAppSettingsGetEvent(long eventId)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            BCWipeGUIPacket guiPacket = new BCWipeGUIPacket(
                new AppSettingsEvent()
                {
                    EventName = EventName.AppSettingsGet,
                    Id = eventId,
                    UserId = UserUtils.GetCurrentUserSID(),
                    MessageType = 0
                });

            _pipeWorker.WriteMessage(guiPacket.ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Retrieving,
                EntityType = (object)EntityType.ApplicationSettings,
                EntityName = null
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends CheckSystemRestoreEvent to check system restore settings
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="systemRestoreSetting">System restore setting</param>
        public void SendCheckSystemRestoreEvent(long eventId, CheckSystemRestore systemRestoreSetting)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            BCWipeGUIPacket guiPacket = new BCWipeGUIPacket(
                new CheckSystemRestoreEvent()
                {
                    EventName = EventName.CheckSystemRestore,
                    Id = eventId,
                    UserId = UserUtils.GetCurrentUserSID(),
                    MessageType = 0,
                    SystemRestoreSetting = systemRestoreSetting,
                });

            _pipeWorker.WriteMessage(guiPacket.ToString());

            // This request is tracked as a ComputerState entity, so its timeout raises the default
            // computer state packet.
            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Retrieving,
                EntityType = (object)EntityType.ComputerState,
                EntityName = null
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends ElementEstimatedTimeEvent to estimate time to execute for task elements
        /// </summary>
        /// <param name="eventId">Identifier to send with packet</param>
        /// <param name="elements">Elements to estimate time for</param>
        public void SendElementEstimatedTimeEvent(long eventId, IList<TaskElement> elements)
        {
            if (_pipeWorker == null)
            {
                return;
            }
            // Elements are cloned before sending. A null list throws here.
            List<TaskElement> newElements = new List<TaskElement>();
            foreach (var element in elements)
            {
                newElements.Add(element.Clone());
            }

            BCWipeGUIPacket guiPacket = new BCWipeGUIPacket(
                new ElementEstimatedTimeEvent()
                {
                    Id = eventId,
                    UserId = UserUtils.GetCurrentUserSID(),
                    MessageType = 0,
                    AuxElementEstimatedTimeStructure = new ElementEstimatedTime()
                    {
                        Elements = newElements
                    }
                });

            _pipeWorker.WriteMessage(guiPacket.ToString());

            Request.Information info = new Request.Information()
            {
                Type = (object)RequestType.Calculating,
                EntityType = (object)EntityType.EstimatedTime,
                EntityName = null
            };

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        private void PipeWorker_PipeDataReceived(PipeDataReceivedEventArgs dataReceived)
        {
            // This restarts parsing when the previous loop has ended, for example after the break
            // on a serialization error. While the stop flag is set, a new task ends at once and
            // queued strings stay unparsed.
            if (_parseTask.IsCompleted || _parseTask.IsFaulted)
            {
                _parseTask = new System.Threading.Tasks.Task(ParseTaskMethod);
                _parseTask.Start();
            }
            // The queue is guarded by its own instance lock, separate from _receivedStringsLock,
            // which only paces the parse loop.
            lock (_receivedStrings)
            {
                _receivedStrings.Enqueue(dataReceived.Data);
            }

            // Monitor.IsEntered is true only when the current thread owns the lock, so this exit
            // wakes the parse loop only in that case.
            if (Monitor.IsEntered(_receivedStringsLock))
            {
                try
                {
                    Monitor.Exit(_receivedStringsLock);
                }
                catch (Exception e)
                {
                    // The exception is rethrown as-is, which resets its stack trace to this line.
                    throw e;
                }
            }
        }

        private void PipeWorker_PipeConnectError(PipeConnectErrorEventArgs error)
        {
            if (PipeWorkerError != null)
            {
                PipeWorkerError(new PipeWorkerErrorEventArgs(error));
            }
        }

        protected override void InitializeDal()
        {
            BuildComputerStateParentStructure();
        }

        /// <summary>
        /// Parent links run ComputerState → user → task set → task, and ComputerState → volume.
        /// They must be rebuilt after each replace or merge.
        /// </summary>
        private void BuildComputerStateParentStructure()
        {
            foreach (var user in ComputerState.Users)
            {
                user.SetParent(ComputerState);
                foreach (var taskSet in user.TaskSets)
                {
                    taskSet.SetParent(user);
                    foreach (var task in taskSet.Tasks)
                    {
                        task.SetParent(taskSet);
                    }
                }
            }

            foreach (var volume in ComputerState.Volumes)
            {
                volume.SetParent(ComputerState);
            }
        }

        /// <summary>
        /// The whole packet is applied under ModelLock. Readers that take ModelLock never see a
        /// half-applied packet, and listeners are notified while the lock is still held.
        /// </summary>
        private void ParsePacket(BCWipeGUIPacket packet)
        {
            lock (ModelLock)
            {
                foreach (var item in packet.Objects)
                {
                    // Any item that implements IEvent counts as a reply. Its matching tracked
                    // request is removed before the item itself is handled.
                    if (item.GetType().GetTypeInfo().ImplementedInterfaces.Contains(typeof(IEvent)))
                    {
                        // A missing id is passed as an empty string rather than null.
                        RequestTracker?.Remove(Request.GetUniqueId(((IEvent)item).EventId) ?? "");
                    }

                    if (item is ComputerState state)
                    {
                        // An EntireAll state replaces the model with a clone of the received
                        // state. Parent links are rebuilt because the clone's users, task sets and
                        // tasks come without them.
                        if (ComputerState == null || state.Type == ComputerStateType.EntireAll)
                        {
                            ComputerState.Clear();
                            ComputerState = state.Clone();
                            BuildComputerStateParentStructure();
                        }
                        else if (state.Type == ComputerStateType.Difference)
                        {
                            // A Difference state is merged into the existing model, value
                            // properties first and then reference properties. Parent links are
                            // rebuilt afterwards for any objects that were replaced.
                            ComputerState.UpdateValuePublicPropertiesFrom(state);
                            ComputerState.UpdateReferencePublicPropertiesFrom(state);
                            BuildComputerStateParentStructure();
                        }
                        else
                        {
                            // Any other state type is only logged. It is still forwarded to
                            // listeners below.
                            Logger.Instance.Log("Received ComputerState with type " + state.Type);
                        }
                    }
                    else if (item is WipingSchemeEvent scheme)
                    {
                        if (ComputerState != null)
                        {
                            // Only the current user and the local system user are updated from the
                            // scheme reply, matching the two users sent by
                            // SendRequestWipingSchemes.
                            var mainUser = ComputerState.CurrentUser;
                            var receivedMainUser = scheme.GetUser(mainUser.Id);
                            mainUser.UpdateValuePublicPropertiesFrom(receivedMainUser);
                            mainUser.UpdateReferencePublicPropertiesFrom(receivedMainUser);

                            var localSystemUser = ComputerState.LocalUser;
                            var receivedSystemUser = scheme.GetUser(localSystemUser.Id);
                            localSystemUser.UpdateValuePublicPropertiesFrom(receivedSystemUser);
                            localSystemUser.UpdateReferencePublicPropertiesFrom(receivedSystemUser);
                        }
                    }
                    else if (item is Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event ev)
                    {
                        if (ev.EventName == EventName.SearchRegistryHistory)
                        {
                            var taskSet = ComputerState.CurrentUser.GetTaskSet(ev.TaskSetId);
                            if (taskSet != null)
                            {
                                var task = taskSet.GetTask(TaskType.WipeLocalHistory);
                                if (task != null)
                                {
                                    var wipeLocalHistory = new ElementsTask(task);
                                    // The "additionalRegistryKeys" element is created on the first
                                    // search result. Later results merge their keys into it.
                                    var el = wipeLocalHistory.GetElement("additionalRegistryKeys");
                                    var searchRegistryHistory = new SearchRegistryHistoryEvent(ev);
                                    if (searchRegistryHistory != null)
                                    {
                                        if (el == null)
                                        {
                                            // The received element is renamed so that the next
                                            // lookup by this id finds it.
                                            searchRegistryHistory.SearchRegistryHistory.Id = "additionalRegistryKeys";
                                            wipeLocalHistory.AddElement(searchRegistryHistory.SearchRegistryHistory);
                                        }
                                        else
                                        {
                                            foreach (var subElement in searchRegistryHistory.SearchRegistryHistory.SubElements)
                                            {
                                                // Each sub-element contributes only the value of its
                                                // first RegKey, so a sub-element with no keys throws
                                                // here.
                                                el.AddRegKey(new RegKey() { Name = subElement.DisplayName, Value = subElement.RegKeys[0].Value });
                                            }
                                            // Keys can repeat across searches, so duplicates are
                                            // collapsed after the merge.
                                            el.DistinctRegKeys();
                                        }
                                    }
                                }
                            }
                        }
                        else if (ev.EventName == EventName.NextExecutionTime)
                        {
                            var taskSet = ComputerState.CurrentUser.GetTaskSet(ev.TaskSetId);
                            if (taskSet != null)
                            {
                                var nextExecutionTime = new NextExecutionTimeEvent(ev);
                                if (nextExecutionTime != null && taskSet.Schedule != null)
                                {
                                    // Only the next execution time is copied. The rest of the
                                    // local schedule stays unchanged.
                                    taskSet.Schedule.NextExecutionTime = nextExecutionTime.NextExecutionTimeStructure.Schedule.NextExecutionTime;
                                }
                            }
                        }
                        else if (ev.EventName == EventName.AppSettingsValues)
                        {
                            var appSettings = new AppSettingsEvent(ev);
                            if (appSettings != null && appSettings.AppSettingsStructure != null)
                            {
                                // Settings are replaced only when the reply carries a settings
                                // structure. An empty reply keeps the previous values.
                                AppSettings = appSettings.AppSettingsStructure;
                            }
                        }
                        else if (ev.EventName == EventName.ElementEstimatedTime)
                        {
                            var taskSet = ComputerState.CurrentUser.GetTaskSet(ev.TaskSetId);
                            if (taskSet != null)
                            {
                                var estimatedTime = new ElementEstimatedTimeEvent(ev);
                                if (estimatedTime != null)
                                {
                                    // Estimates are applied only to the DeleteWithWiping task, and
                                    // only to elements whose Id appears in the reply. Elements
                                    // with no match keep their old estimate.
                                    var task = taskSet.GetTask(TaskType.DeleteWithWiping);
                                    if (task != null && task is ElementsTask)
                                    {
                                        var elementsTask = (ElementsTask)task;
                                        foreach (var element in elementsTask.Elements)
                                        {
                                            TaskElement receivedElement = null;
                                            if ((receivedElement = estimatedTime.ElementEstimatedTime.Elements.FirstOrDefault(eventElement => eventElement.Id == element.Id)) != null)
                                            {
                                                element.EstimatedTime = receivedElement.EstimatedTime;
                                            }
                                        }
                                    }
                                }
                            }
                        }                        
                        else if (ev.EventName == EventName.CheckSystemRestore)
                        {
                            // This runs while ParsePacket already holds ModelLock. The helper is
                            // given that lock and its name.
                            Multithreading.Lock(ModelLock, () =>
                            {
                                var csre = new CheckSystemRestoreEvent(ev);
                                if (csre != null && csre.SystemRestoreSetting != null && ComputerState.Volumes != null)
                                {
                                    // A setting marked for all drives overrides Path and
                                    // DriveIndex. Otherwise Path wins over DriveIndex.
                                    if (csre.SystemRestoreSetting.IsForAllDrives)
                                    {
                                        foreach (var volume in ComputerState.Volumes)
                                        {
                                            volume.MetaIsSystemRestoreActive = csre.SystemRestoreSetting.IsActive;
                                        }
                                    }
                                    else if (csre.SystemRestoreSetting.Path != null)
                                    {
                                        // Mount points carry a trailing backslash, so one is
                                        // appended to the received path before comparing.
                                        var vol = ComputerState.Volumes.FirstOrDefault(v => v.MountPoint == csre.SystemRestoreSetting.Path + "\\");
                                        if (vol != null)
                                        {
                                            vol.MetaIsSystemRestoreActive = csre.SystemRestoreSetting.IsActive;
                                        }
                                    }
                                    else if (csre.SystemRestoreSetting.DriveIndex != null)
                                    {
                                        // Indexes above 26 are ignored and no volume is changed.
                                        if (csre.SystemRestoreSetting.DriveIndex <= 26)
                                        {
                                            var vol = ComputerState.Volumes.FirstOrDefault(v => v.MountPoint == csre.SystemRestoreSetting.GetPathByDriveIndex());
                                            if (vol != null)
                                            {
                                                vol.MetaIsSystemRestoreActive = csre.SystemRestoreSetting.IsActive;
                                            }
                                        }
                                    }
                                }
                            }, nameof(ModelLock));
                        }
                    }
                    else if (item is SystemEvent systemEvent)
                    {
                        switch(systemEvent.Status)
                        {
                            case SystemEventStatus.Error:
                            case SystemEventStatus.Details:
                                // Only error-signaling events drop a tracked request. Remove is
                                // called without an id here.
                                if (systemEvent.IsErrorSignaling)
                                {
                                    RequestTracker?.Remove();
                                }
                                // SystemEvent items are forwarded here and again at the end of the
                                // loop, so listeners receive them twice.
                                PacketReceived(new PacketReceivedEventArgs(item));
                                break;
                            case SystemEventStatus.StopMessage:
                                // The stop flag ends the parse loop after this packet, and
                                // IsServiceExited lets callers tell a service shutdown from other
                                // stops.
                                _isParseTaskStopRequested = true;
                                IsServiceExited = true;
                                PacketReceived(new PacketReceivedEventArgs(item));
                                // This one-second pause runs on the parse thread while ModelLock
                                // is held. Shutdown is then queued on the UI dispatcher rather
                                // than run here.
                                System.Threading.Thread.Sleep(1000);
                                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { Application.Current.Shutdown(); }));
                                break;
                            default:
                                break;
                        }
                    }
                    else if (item is TaskState taskState)
                    {
                        if (ComputerState.Users != null)
                        {
                            foreach (var user in ComputerState.Users)
                            {
                                if (user.TaskSets != null)
                                {
                                    foreach (var taskSet in user.TaskSets)
                                    {
                                        if (taskSet.Id == taskState.TaskSetId)
                                        {
                                            foreach (var task in taskSet.Tasks)
                                            {
                                                if (task.Id == taskState.TaskId)
                                                {
                                                    // The model keeps its own clone of the state rather
                                                    // than the received object.
                                                    task.MetaState = taskState.Clone();
                                                }
                                            }
                                            // Task set ids are treated as unique per user, so the
                                            // search stops at the first match. The other users are
                                            // still searched.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (item is TaskSetState setState)
                    {
                        var user = ComputerState.GetUser(setState.UserId);
                        if (user != null)
                        {
                            var taskSet = user.GetTaskSet(setState.TaskSetId);
                            if (taskSet != null)
                            {
                                taskSet.Status = setState.Status;
                                taskSet.LastStatus = setState.LastStatus;
                                taskSet.MetaState = setState.Clone();
                            }
                        }
                    }
                    else if (item is Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Progress progress)
                    {
                        // A percent of -1 skips both the model update and the forwarding to
                        // listeners below.
                        if (progress.Percent == -1)
                        {
                            // Do not parse this packet at all - probably it is not for this application
                            continue;
                        }
                        var user = ComputerState.GetUser(progress.UserId);
                        if (user != null)
                        {
                            // The user is found by the progress's UserId, but the task set is
                            // looked up only under CurrentUser.
                            var taskSet = ComputerState.CurrentUser.GetTaskSet(progress.TaskSetId);
                            if (taskSet != null)
                            {
                                taskSet.MetaPercent = progress.Percent;
                                if (progress.Tasks != null && progress.Tasks.Count > 0)
                                {
                                    foreach (var task in progress.Tasks)
                                    {
                                        Task ts = null;
                                        if ((ts = taskSet.GetTask(task.Type)) != null)
                                        {
                                            // Only value properties are copied from progress
                                            // tasks, matched by task type. Each task type is
                                            // assumed to occur once per set.
                                            ts.UpdateValuePublicPropertiesFrom(task);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Every item that reaches this point is forwarded after the model is updated,
                    // so listeners read the already-updated state.
                    PacketReceived(new PacketReceivedEventArgs(item));

                    // Each item adds a 10 ms pause while ModelLock is held. A packet of 50 items
                    // holds the lock for at least half a second.
                    System.Threading.Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// This returns the string unchanged. It is the single place where received text passes
        /// before parsing.
        /// </summary>
        private string JsonProcessingTestMethod(string originalReceivedString)
        {
            return originalReceivedString;
        }

        private void ParseTaskMethod()
        {
            while (!_isParseTaskStopRequested)
            {
                Thread.Sleep(1);
                // The empty lock block waits until no other thread holds _receivedStringsLock
                // before the loop takes it again below.
                lock (_receivedStringsLock)
                {
                }

                // The parse thread enters _receivedStringsLock here on every pass and exits it
                // itself only before leaving the loop on a serialization error. Otherwise the only
                // Monitor.Exit is in PipeWorker_PipeDataReceived, and it
                // runs only when the thread raising that event holds the lock.
                bool isLockTaken = false;
                try
                {
                    Monitor.Enter(_receivedStringsLock, ref isLockTaken);
                }
                catch (Exception e)
                {
                    // The exception is rethrown only when the lock was not taken. If it was taken,
                    // the loop goes on and reads the queue.
                    if (!isLockTaken)
                    {
                        throw e;
                    }
                }

                if (_receivedStrings.Count > 0)
                {
                    string s = null;
                    IList<BCWipeGUIPacket> packets;
                    lock (_receivedStrings)
                    {
                        // Only one string is dequeued per pass, so a backlog is drained one
                        // message per loop iteration, with a 1 ms sleep between passes.
                        s = _receivedStrings.Dequeue();
                    }

                    s = JsonProcessingTestMethod(s);
                    packets = new List<BCWipeGUIPacket>();

                    try
                    {
                        JToken jsonTopLevelElement = null;
                        try
                        {
                            // A single JSON object is the usual reply shape. A JsonReaderException
                            // here falls through to trying the text as an array of packets.
                            jsonTopLevelElement = JObject.Parse(s);
                        }
                        catch (JsonReaderException)
                        {
                            // may not be JSON object, but JSON array
                            try
                            {
                                // Each element of the array must be a JSON object, or the foreach
                                // cast throws. Every element becomes its own packet and is parsed
                                // in array order.
                                var packetsArray = JArray.Parse(s);
                                foreach (JObject structPacket in packetsArray)
                                {
                                    packets.Add(new BCWipeGUIPacket(structPacket.ToString(Formatting.None)));
                                }
                                foreach (var packet in packets)
                                {
                                    ParsePacket(packet);
                                }
                                // Array packets are already parsed at this point, so continue
                                // skips the shared parsing loop at the bottom and avoids handling
                                // them twice.
                                continue;
                            }
                            catch (JsonReaderException)
                            {
                                // may be some error string from TaskManager service
                                string errorString = "String received from Task Manager service could not be deserialized as a valid JSON complied to application object model:\n\n" + s; ;
                                Logger.Instance.Log(errorString);
                                // Text that is neither an object nor an array shuts the
                                // application down. Invoke waits until the dispatcher has run the
                                // shutdown request.
                                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { Application.Current.Shutdown(); }));
                            }
                        }

                        // JObject.Parse only yields objects, so the else branch is reached only if
                        // that parse result changes.
                        if (jsonTopLevelElement.Type == JTokenType.Object)
                        {
                            packets.Add(new BCWipeGUIPacket(s));
                        }
                        else
                        {
                            throw new NotImplementedException(String.Format("Type of token received is neither JSON object nor JSON array: {0}", jsonTopLevelElement.Type));
                        }
                    }
                    catch (JsonSerializationException)
                    {
                        // probably receiving/deserializing fatal error contained in string
                        string errorString = "Data received does not contain JSON that is deserialization-supported by this version of application:\n\n" + s;
                        Logger.Instance.Log(errorString);

                        // The tracked request is dropped only when the text looks like an event
                        // reply. Listeners then get a null argument instead of event args.
                        if (s.Contains("eventId"))
                        {
                            RequestTracker?.Remove(RequestTracker.CurrentRequest.Id);
                            PacketReceived?.Invoke(null);
                        }
                        // Break ends the parse loop and its task. The next PipeDataReceived sees
                        // the completed task and starts a new one.
                        while (Monitor.IsEntered(_receivedStringsLock))
                        {
                            Monitor.Exit(_receivedStringsLock);
                        }
                        break;
                    }

                    foreach (var packet in packets)
                    {
                        ParsePacket(packet);
                    }
                }
            }
        }

        /// <summary>
        /// This sets the license directly on the model without taking ModelLock.
        /// </summary>
        public void SetLicense(LicenseInfo licenseInfo)
        {
            ComputerState.MetaLicenseInfo = licenseInfo;
        }
    }
}
