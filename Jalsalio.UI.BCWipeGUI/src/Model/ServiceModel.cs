/*
 * Connects the GUI to a background service over a pipe and keeps a local copy of the service's
 * state. Each Send method builds an event or a ComputerState, serializes it in a BCWipeGUIPacket
 * and writes it through the pipe worker; most of them also register a Request with RequestTracker
 * so that a reply or a timeout can be matched to it. Incoming strings are queued by
 * PipeDataReceived and drained by a background parse task, which splits them into packets and
 * hands each one to ParsePacket. ParsePacket holds ModelLock while it retires the matching request
 * and merges data into ComputerState, AppSettings or task sets, then raises PacketReceived for
 * each object. Tracker timeouts also reach listeners through PacketReceived, and a stop message
 * from the service shuts the application down.
 */
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Event;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Shared;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;
using Request = Jalsalio.UI.Shared.Request;
using RequestTracker = Jalsalio.UI.Shared.RequestTracker;

namespace Jalsalio.UI.BCWipeGUI.Model
{
    /// <summary>
    /// Model that operates with received JSON.
    /// </summary>
    public class ServiceModel: BaseModel
    {
        /// <summary>
        /// Tracks requests that are waiting for a reply. It is built over _requests in the
        /// constructor, and Send methods add to it. ParsePacket removes an entry when a reply with
        /// the same event id arrives.
        /// </summary>
        public RequestTracker RequestTracker { get; private set; }

        /// <summary>
        /// Local copy of the service state. ParsePacket replaces or merges it, and Send methods
        /// read the current and local users from it.
        /// </summary>
        public ComputerState ComputerState { get; private set; }

        /// <summary>
        /// Replaced only when an AppSettingsValues event arrives with a non-null settings
        /// structure.
        /// </summary>
        public AppSettings AppSettings { get; private set; }

        /// <summary>
        /// Becomes true only when a SystemEvent with StopMessage status is parsed.
        /// </summary>
        public bool IsServiceExited { get; private set; }

        #region locks

        /// <summary>
        /// Monitor object that the parse loop enters on each pass and keeps holding.
        /// PipeDataReceived tries to release it after it enqueues data.
        /// </summary>
        private object _receivedStringsLock = new object();
        /// <summary>
        /// Taken by ParsePacket for each object it applies. Lock(Action) passes the same object, so
        /// callers that go through Lock and the parse thread use one lock.
        /// </summary>
        public object ModelLock = new object();

        #endregion

        /// <summary>
        /// Supplies the localized texts for request descriptions and message boxes.
        /// </summary>
        private IDisplayString _displayString;

        /// <summary>
        /// Stays null when construction throws a SystemException. In that case most Send methods
        /// return at once and no pipe events are subscribed.
        /// </summary>
        private BCWipeTaskManagerPipeWorker _pipeWorker;
        /// <summary>
        /// Runs ParseTaskMethod. PipeDataReceived replaces it with a new task when the old one has
        /// completed or faulted.
        /// </summary>
        private System.Threading.Tasks.Task _parseTask;

        /// <summary>
        /// Raw pipe strings in arrival order. Both producer and consumer lock on the queue object
        /// itself.
        /// </summary>
        private Queue<string> _receivedStrings;
        /// <summary>
        /// The same queue instance is handed to RequestTracker, so the tracker works on it
        /// directly.
        /// </summary>
        private Queue<Request> _requests;

        /// <summary>
        /// Read at the top of every parse-loop pass. The finalizer and a service stop message set
        /// it; once it is set, a restarted parse task exits at once.
        /// </summary>
        private bool _isParseTaskStopRequested;

        /// <summary>
        /// Event that is raised when pipe worker errors.
        /// </summary>
        public event PipeWorkerErrorDelegate PipeWorkerError;
        /// <summary>
        /// Events that is raised when  data is received from pipe.
        /// </summary>
        public event PacketReceivedDelegate PacketReceived;

        /// <summary>
        /// Creates the pipe worker, then the empty state objects, the parse task and the request
        /// tracker. If the pipe worker cannot be created, the error is logged and a shutdown is
        /// queued, but construction still finishes with _pipeWorker null. RequestTracker is created
        /// after the pipe events are subscribed and the parse task has started, so ParsePacket
        /// calls it through null-conditional access.
        /// </summary>
        public ServiceModel(IDisplayString displayString)
            : base()
        {
            _displayString = displayString;

            // Saved so that the finally block restores it whether or not construction succeeds.
            var prevCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Changes the thread's UI culture only while the pipe worker is being created.
                CommonUtils.SetCurrentThreadUICulture(null);

                _pipeWorker = new BCWipeTaskManagerPipeWorker();
            }
            catch (SystemException e)
            {
                Logger.Instance.Log(e);

                // The process list includes this process, so the count is usually at least one.
                // Whether the warning box appears therefore turns mostly on the
                // TransparentWipingProperties command-line argument.
                string processName = Process.GetCurrentProcess().MainModule.FileName;
                string[] args = Environment.GetCommandLineArgs();
                if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName)).Length >= 1 && args.Contains("TransparentWipingProperties"))
                {
                    MessageBox.Show(displayString.ErrorBCWipeAlreadyRunningTW, "BCWipe", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                // Shutdown is queued on the dispatcher rather than called inline. The constructor
                // returns normally and the application closes later.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { Application.Current.Shutdown(); }));
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(prevCulture);
            }

            // Start empty and are filled when the service answers, for example after
            // SendStatusLogOn or SendAppSettingsGet.
            ComputerState = new ComputerState();
            AppSettings = new AppSettings();

            // A no-op handler, so PacketReceived can be invoked without a null check even when
            // nothing has subscribed.
            PacketReceived = (obj) => { };

            _receivedStrings = new Queue<string>();

            // The handlers are attached only when the pipe exists. Without a pipe, nothing is
            // enqueued and the parse loop just spins.
            if (_pipeWorker != null)
            {
                _pipeWorker.PipeConnectError += PipeWorker_PipeConnectError;
                _pipeWorker.PipeDataReceived += PipeWorker_PipeDataReceived;
            }

            // Started at once. It loops until _isParseTaskStopRequested is set or a serialization
            // failure breaks the loop.
            _parseTask = new System.Threading.Tasks.Task(ParseTaskMethod);
            _parseTask.Start();

            _requests = new Queue<Request>();
            // The tracker and this class share the _requests queue.
            RequestTracker = new RequestTracker(_requests);
            RequestTracker.TimeoutElapsed += _requestsTracker_TimeoutElapsed;
            RequestTracker.FatalTimeoutElapsed += RequestTracker_FatalTimeoutElapsed;
        }

        /// <summary>
        /// A fatal timeout is reported as a PacketReceived with a null payload, whatever the
        /// request was.
        /// </summary>
        private void RequestTracker_FatalTimeoutElapsed(TimeoutElapsedEventArgs packetReceived)
        {
            PacketReceived(new PacketReceivedEventArgs(null));
        }

        /// <summary>
        /// Sets the stop flag so the loop ends on its next check. Disposing a task that has not
        /// completed throws InvalidOperationException, which the empty catch absorbs.
        /// </summary>
        ~ServiceModel()
        {
            _isParseTaskStopRequested = true;
            try
            {
                _parseTask.Dispose();
            }
            catch { }
        }

        #region Responsive events

        /// <summary>
        /// Only ComputerState and WipingSchemeEvent requests get a substitute result on timeout:
        /// their Default object is raised as if it had been received. Other request types raise
        /// nothing here.
        /// </summary>
        void _requestsTracker_TimeoutElapsed(TimeoutElapsedEventArgs args)
        {
            if (args.Request.Type == typeof(ComputerState))
            {
                PacketReceived(new PacketReceivedEventArgs(ComputerState.Default));
            }
            else if (args.Request.Type == typeof(WipingSchemeEvent))
            {
                PacketReceived(new PacketReceivedEventArgs(WipingSchemeEvent.Default));
            }
        }

        #endregion

        /// <summary>
        /// Sends the delete event and tracks it. The pattern matches the other task-set commands:
        /// an Event with the current user SID and MessageType 0 is written first, then tracked with
        /// the task-set type and -1.
        /// </summary>
        public void SendDeleteTaskSet(long eventId, long taskSetId)
        {
            if (_pipeWorker == null) return;

            var eventObject = new Event()
            {
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0,
                EventName = EventName.DeleteTaskSet
            };

            // The packet is written before the request is tracked.
            _pipeWorker.WriteMessage(new BCWipeGUIPacket(eventObject).ToString());

            // The tracked id comes from Request.GetUniqueId(eventId). ParsePacket calls the same
            // function on a reply's EventId to remove the entry.
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), string.Format(_displayString.DeletingEntity, _displayString.EntityNames.TaskSet, taskSetId), typeof(Model.DAL.Task.TaskSet), -1));
        }

        /// <summary>
        /// Same flow as SendDeleteTaskSet, using StartTaskSet and the StartingEntity text.
        /// </summary>
        public void SendStartTaskSetEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null) return;

            var eventObject = new Event()
            {
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0,
                EventName = EventName.StartTaskSet
            };

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(eventObject).ToString());

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), string.Format(_displayString.StartingEntity, _displayString.EntityNames.TaskSet, taskSetId), typeof(Model.DAL.Task.TaskSet), -1));
        }

        /// <summary>
        /// Same flow as SendDeleteTaskSet, using StopTaskSet and the StoppingEntity text.
        /// </summary>
        public void SendStopTaskSetEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null) return;

            var eventObject = new Event()
            {
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0,
                EventName = EventName.StopTaskSet
            };

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(eventObject).ToString());

            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), string.Format(_displayString.StoppingEntity, _displayString.EntityNames.TaskSet, taskSetId), typeof(Model.DAL.Task.TaskSet), -1));
        }

        /// <summary>
        /// Asks the service for status. TaskSetId is -1 because the request is not tied to a task
        /// set.
        /// </summary>
        public void SendStatusLogOnEvent(long eventId)
        {
            if (_pipeWorker == null) return;

            var eventObject = new Event()
            {
                EventName = EventName.StatusLogOn,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = -1,
                MessageType = 0
            };

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(eventObject).ToString());

            // The tracker is cleared before the ComputerState request is added. If that request
            // times out, _requestsTracker_TimeoutElapsed raises ComputerState.Default.
            RequestTracker?.Clear();
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), _displayString.Requesting + " " + _displayString.EntityNames.ComputerState, typeof(ComputerState), -1));
        }

        /// <summary>
        /// Fire-and-forget: no request is tracked, so no timeout or matching applies. The same
        /// holds for DetailedLogOff, EditModeOn, EditModeOff and StatusLogOff.
        /// </summary>
        public void SendDetailedLogOnEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null) return;

            var eventObject = new Event()
            {
                EventName = EventName.DetailedLogOn,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(eventObject).ToString());
        }

        /// <summary>
        /// Counterpart of SendDetailedLogOnEvent with the same fields and no tracking.
        /// </summary>
        public void SendDetailedLogOffEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null) return;

            var eventObject = new Event()
            {
                EventName = EventName.DetailedLogOff,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(eventObject).ToString());
        }

        /// <summary>
        /// Edit-mode notification for one task set. It is untracked, like the detailed-log events.
        /// </summary>
        public void SendEditModeOnEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null) return;

            var eventObject = new Event()
            {
                EventName = EventName.EditModeOn,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(eventObject).ToString());
        }

        /// <summary>
        /// Counterpart of SendEditModeOnEvent, also untracked.
        /// </summary>
        public void SendEditModeOffEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null) return;

            var eventObject = new Event()
            {
                EventName = EventName.EditModeOff,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                TaskSetId = taskSetId,
                MessageType = 0
            };

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(eventObject).ToString());
        }

        /// <summary>
        /// Sends nothing when CurrentUser is null. Otherwise it sends clones of the current and
        /// local users with IsIdOnlySerialization set, which leaves the flags of the real user
        /// objects unchanged. The reply is merged in ParsePacket by looking up those two user ids.
        /// </summary>
        public void SendRequestWipingSchemes(long eventId)
        {
            var wipingSchemeEvent = new WipingSchemeEvent()
            {
                EventId = eventId,
                Date = DateTime.Now,
                EventName = WipingSchemeEventType.GetAllSchemes
            };

            if (ComputerState.CurrentUser != null)
            {
                var cloneUser = ComputerState.CurrentUser.Clone();
                cloneUser.IsIdOnlySerialization = true;
                wipingSchemeEvent.AddUser(cloneUser);

                var cloneLocalUser = ComputerState.LocalUser.Clone();
                cloneLocalUser.IsIdOnlySerialization = true;
                wipingSchemeEvent.AddUser(cloneLocalUser);

                _pipeWorker.WriteMessage(new BCWipeGUIPacket(wipingSchemeEvent).ToString());
                RequestTracker.Add(new Request(Request.GetUniqueId(wipingSchemeEvent.EventId), _displayString.Requesting + " " + _displayString.EntityNames.WipingSchemes, typeof(WipingSchemeEvent), -1));
            }
        }

        /// <summary>
        /// TaskSetId is set only when the caller passes a value other than the default -1;
        /// otherwise the Event keeps its own default. No request is tracked.
        /// </summary>
        public void SendStatusLogOffEvent(long eventId, long taskSetId = -1)
        {
            if (_pipeWorker == null) return;

            var eventObject = new Event()
            {
                EventName = EventName.StatusLogOff,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0
            };

            if (taskSetId != -1)
            {
                eventObject.TaskSetId = taskSetId;
            }

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(eventObject).ToString());
        }

        /// <summary>
        /// Builds a minimal SaveTask ComputerState. It holds one user with the local user's id and
        /// one task set that borrows Id and DisplayName from the local user's first
        /// TransparentWiping task set. The task and options are cloned, so the outgoing graph does
        /// not share objects with the caller's.
        /// </summary>
        public void SendSaveTransparentWiping(long eventId, Task task, TaskSetOptions options)
        {
            TaskSet sampleTaskSet = null;
            TaskSet[] taskSets = ComputerState.LocalUser.GetTaskSets(TaskType.TransparentWiping);
            // With no TransparentWiping task set on the local user there is nothing to take an id
            // from, so an error box is shown and nothing is sent or tracked.
            if (taskSets != null && taskSets.Length > 0)
            {
                sampleTaskSet = taskSets[0];
            }
            else
            {
                MessageBox.Show(string.Format(_displayString.ErrorNoTaskOfUser, ComputerState.LocalUser.Id), "BCWipe", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            TaskSet ts = new TaskSet();
            ts.Id = sampleTaskSet.Id;
            ts.DisplayName = sampleTaskSet.DisplayName;
            ts.Options = options.Clone();
            ts.AddTask(task.Clone());
            User user = new User(ComputerState.LocalUser.Id);
            user.AddTaskSet(ts);
            ComputerState cs = new ComputerState();
            cs.EventId = eventId;
            cs.Type = ComputerStateType.SaveTask;
            cs.AddUser(user);

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(cs).ToString());

            RequestTracker.Add(new Request(Request.GetUniqueId(eventId), _displayString.SavingTransparentWiping, typeof(Task), -1));
        }

        /// <summary>
        /// Uses the first SwapFileEncryption task set of the local user and sends no options. Here
        /// the task is not cloned.
        /// </summary>
        public void SendSaveSwapFileEncryption(long eventId, Task task)
        {
            // Same shape as SendSaveTransparentWiping, but it reads the SwapFileEncryption task
            // sets.
            TaskSet sampleTaskSet = null;
            TaskSet[] taskSets = ComputerState.LocalUser.GetTaskSets(TaskType.SwapFileEncryption);
            if (taskSets != null && taskSets.Length > 0)
            {
                sampleTaskSet = taskSets[0];
            }
            else
            {
                MessageBox.Show(string.Format(_displayString.ErrorNoTaskOfUser, ComputerState.LocalUser.Id), "BCWipe", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            TaskSet ts = new TaskSet();
            ts.Id = sampleTaskSet.Id;
            ts.DisplayName = sampleTaskSet.DisplayName;
            ts.Options = null;
            ts.AddTask(task);
            User user = new User(ComputerState.LocalUser.Id);
            user.AddTaskSet(ts);
            ComputerState cs = new ComputerState();
            cs.EventId = eventId;
            cs.Type = ComputerStateType.SaveTask;
            cs.AddUser(user);

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(cs).ToString());

            RequestTracker.Add(new Request(Request.GetUniqueId(eventId), _displayString.SavingSwapFileEncryption, typeof(Task), -1));
        }

        /// <summary>
        /// Uses CurrentUser's id, not LocalUser's. It puts the caller's taskSet object into the
        /// packet as is, without cloning.
        /// </summary>
        public void SendSaveTaskSet(long eventId, TaskSet taskSet)
        {
            TaskSet taskSets = ComputerState.CurrentUser.TaskSetUserHistory;

            User user = new User(ComputerState.CurrentUser.Id);
            user.AddTaskSet(taskSet);
            ComputerState cs = new ComputerState();
            cs.EventId = eventId;
            cs.Type = ComputerStateType.SaveTask;
            cs.AddUser(user);

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(cs).ToString());

            RequestTracker.Add(new Request(Request.GetUniqueId(eventId), string.Format(_displayString.SavingEntity, _displayString.EntityNames.TaskSet, taskSet.Id), typeof(TaskSet), -1));
        }

        /// <summary>
        /// Unlike the task-set commands, the request is tracked with the packet's JsonAssignedDate
        /// rather than -1.
        /// </summary>
        public void SendAppSettingsSaveEvent(long eventId, AppSettings appSettings)
        {
            if (_pipeWorker == null) return;

            var packet = new BCWipeGUIPacket(new AppSettingsEvent()
            {
                EventName = EventName.AppSettingsSave,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0,
                AppSettingsStructure = appSettings
            });

            _pipeWorker.WriteMessage(packet.ToString());

            RequestTracker.Add(new Request(Request.GetUniqueId(eventId), _displayString.SavingApplicationSettings, typeof(Event), packet.JsonAssignedDate));
        }

        /// <summary>
        /// The reply comes back as a SearchRegistryHistory event, and ParsePacket merges its
        /// registry keys into that task set's WipeLocalHistory task.
        /// </summary>
        public void SendSearchRegistryHistoryEvent(long eventId, long taskSetId)
        {
            if (_pipeWorker == null) return;

            Event eventObject = new Event()
            {
                EventName = EventName.SearchRegistryHistory,
                Id = eventId,
                TaskSetId = taskSetId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0
            };

            _pipeWorker.WriteMessage(new BCWipeGUIPacket(eventObject).ToString());

            RequestTracker.Add(new Request(Request.GetUniqueId(eventId), _displayString.SearchingRegistryForHistory, typeof(Event), -1));
        }

        /// <summary>
        /// The schedule is cloned before it is sent. The reply's NextExecutionTime is later copied
        /// into the matching task set's existing Schedule.
        /// </summary>
        public void SendNextExecutionTimeEvent(long eventId, Schedule schedule)
        {
            if (_pipeWorker == null) return;

            Schedule clonedSchedule = schedule.Clone();

            var packet = new BCWipeGUIPacket(new NextExecutionTimeEvent()
            {
                EventName = EventName.NextExecutionTime,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0,
                AuxNextExecutionTimeStructure = new NextExecutionTime()
                {
                    Schedule = clonedSchedule
                }
            });

            _pipeWorker.WriteMessage(packet.ToString());

            RequestTracker.Add(new Request(Request.GetUniqueId(eventId), _displayString.CalculatingTaskNextExecutionTime, typeof(Event), packet.JsonAssignedDate));
        }

        /// <summary>
        /// Each volume is cloned into a new list, so later edits to the caller's volumes do not
        /// change the packet.
        /// </summary>
        public void SendReservedSpaceEvent(long eventId, IList<Volume> volumes)
        {
            if (_pipeWorker == null) return;

            IList<Volume> clonedVolumes = new List<Volume>();
            foreach (var volume in volumes)
            {
                clonedVolumes.Add(volume.Clone());
            }

            var packet = new BCWipeGUIPacket(new ReservedSpaceEvent()
            {
                EventName = EventName.ReservedSpace,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0,
                AuxReservedSpaceStructure = new ReservedSpace()
                {
                    Volumes = clonedVolumes
                }
            });

            _pipeWorker.WriteMessage(packet.ToString());

            RequestTracker.Add(new Request(Request.GetUniqueId(eventId), _displayString.SavingVolumesReservedSpace, typeof(Event), packet.JsonAssignedDate));
        }

        /// <summary>
        /// The settings come back as an AppSettingsValues event, which replaces AppSettings in
        /// ParsePacket.
        /// </summary>
        public void SendAppSettingsGetEvent(long eventId)
        {
            if (_pipeWorker == null) return;

            BCWipeGUIPacket packet = new BCWipeGUIPacket(new AppSettingsEvent()
            {
                EventName = EventName.AppSettingsGet,
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0
            });

            _pipeWorker.WriteMessage(packet.ToString());

            RequestTracker.Add(new Request(Request.GetUniqueId(eventId), _displayString.RetrievingApplicationSettings, typeof(Event), packet.JsonAssignedDate));
        }

        /// <summary>
        /// The elements are cloned one by one. ParsePacket copies the reply's EstimatedTime into
        /// the task set's DeleteWithWiping elements whose Id matches.
        /// </summary>
        public void SendElementEstimatedTimeEvent(long eventId, IList<TaskElement> elements)
        {
            if (_pipeWorker == null) return;

            List<TaskElement> clonedElements = new List<TaskElement>();
            foreach (var element in elements)
            {
                clonedElements.Add(element.Clone());
            }

            var packet = new BCWipeGUIPacket(new ElementEstimatedTimeEvent()
            {
                Id = eventId,
                UserId = UserUtils.GetCurrentUserSID(),
                MessageType = 0,
                AuxElementEstimatedTimeStructure = new ElementEstimatedTime()
                {
                    Elements = clonedElements
                }
            });

            _pipeWorker.WriteMessage(packet.ToString());

            RequestTracker.Add(new Request(Request.GetUniqueId(eventId), _displayString.CalculatingEstimatedTime, typeof(Event), packet.JsonAssignedDate));
        }

        #region Pipe events

        /// <summary>
        /// Runs on whatever thread the pipe worker uses to raise the event. It revives the parse
        /// task if needed, enqueues the string, then releases _receivedStringsLock if this thread
        /// owns it.
        /// </summary>
        private void PipeWorker_PipeDataReceived(PipeDataReceivedEventArgs dataReceived)
        {
            // Covers a loop that ended by breaking after a serialization failure or because an
            // exception escaped ParsePacket. The new task re-enters the loop and drains the queue,
            // including the string enqueued just below.
            if (_parseTask.IsCompleted || _parseTask.IsFaulted)
            {
                _parseTask = new System.Threading.Tasks.Task(ParseTaskMethod);
                _parseTask.Start();
            }

            // Locks the queue object itself, the same object ParseTaskMethod locks around Dequeue.
            lock (_receivedStrings)
            {
                _receivedStrings.Enqueue(dataReceived.Data);
            }

            if (Monitor.IsEntered(_receivedStringsLock))
            {
                try
                {
                    Monitor.Exit(_receivedStringsLock);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Wraps the connect error and forwards it to PipeWorkerError subscribers.
        /// </summary>
        private void PipeWorker_PipeConnectError(PipeConnectErrorEventArgs error)
        {
            PipeWorkerError(new PipeWorkerErrorEventArgs(error));
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Hook called by BaseModel. It only sets up the parent links.
        /// </summary>
        protected override void InitializeDalStructure()
        {
            BuildComputerStateParentStructure();
        }

        /// <summary>
        /// Passes ModelLock, the object ParsePacket locks, to Multithreading.Lock together with the
        /// action and a label.
        /// </summary>
        public override void Lock(Action action)
        {
            Multithreading.Lock(ModelLock, action, "BCWipe GUI service model lock");
        }

        /// <summary>
        /// Initializes ComputerState elements and sets them immediate parent.
        /// </summary>
        private void BuildComputerStateParentStructure()
        {
            // Every user and volume points back to the current ComputerState. ParsePacket calls
            // this after each replacement or merge, so that objects just brought in also get the
            // parent link.
            foreach (var user in ComputerState.Users)
            {
                user.SetParent(ComputerState);
            }
            foreach (var vol in ComputerState.Volumes)
            {
                vol.SetParent(ComputerState);
            }
        }

        #endregion

        /// <summary>
        /// Each object in the packet is applied under ModelLock on its own, and the lock is
        /// released with a 10 ms pause between objects so other threads can take it. Dispatch goes
        /// by runtime type. Every object except a skipped Progress ends in one common
        /// PacketReceived call.
        /// </summary>
        private void ParsePacket(BCWipeGUIPacket packet)
        {
            foreach (BCWipeJsonDalObject dalObject in packet.Objects)
            {
                lock (ModelLock)
                {
                    // Any object that implements IEvent retires its tracked request first, before
                    // the type-specific handling below. If GetUniqueId yields null, an empty
                    // string is passed instead.
                    if (dalObject.GetType().GetTypeInfo().ImplementedInterfaces.Contains(typeof(IEvent)))
                    {
                        RequestTracker?.Remove(Request.GetUniqueId(((IEvent)dalObject).EventId) ?? "");
                    }
                    if (dalObject is ComputerState)
                    {
                        ComputerState cs = (ComputerState)dalObject;
                        // EntireAll replaces the whole state: the old instance is cleared and a
                        // clone of the received one becomes ComputerState.
                        if (ComputerState == null || cs.Type == ComputerStateType.EntireAll)
                        {
                            ComputerState.Clear();
                            ComputerState = cs.Clone();
                            BuildComputerStateParentStructure();
                        }
                        else if (cs.Type == ComputerStateType.Difference)
                        {
                            ComputerState.UpdateValuePublicPropertiesFrom(cs);
                            ComputerState.UpdateReferencePublicPropertiesFrom(cs);
                            BuildComputerStateParentStructure();
                        }
                        else
                        {
                            // Any other ComputerState type is only logged, but it still reaches
                            // PacketReceived below.
                            Logger.Instance.Log("Received ComputerState with type " + cs.Type);
                        }
                    }
                    else if (dalObject is WipingSchemeEvent)
                    {
                        var evt = (WipingSchemeEvent)dalObject;

                        // Updates the current and local users from the users in the event, found
                        // by id. These are the two users that SendRequestWipingSchemes put into
                        // the request.
                        if (ComputerState != null)
                        {
                            User currUser = ComputerState.CurrentUser;
                            var cloneCurrUser = evt.GetUser(currUser.Id);
                            currUser.UpdateValuePublicPropertiesFrom(cloneCurrUser);
                            currUser.UpdateReferencePublicPropertiesFrom(cloneCurrUser);
                            User localUser = ComputerState.LocalUser;
                            var cloneLocalUser = evt.GetUser(localUser.Id);
                            localUser.UpdateValuePublicPropertiesFrom(cloneLocalUser);
                            localUser.UpdateReferencePublicPropertiesFrom(cloneLocalUser);
                        }
                    }
                    else if (dalObject is Event)
                    {
                        var eventObject = (Event)dalObject;

                        // The reply targets the WipeLocalHistory task of one of the current user's
                        // task sets. If the task has no "additionalRegistryKeys" element, the
                        // returned tree is added under that id. Otherwise each returned
                        // sub-element becomes one RegKey, and duplicates are then removed.
                        if (eventObject.EventName == EventName.SearchRegistryHistory)
                        {
                            TaskSet taskSet = ComputerState.CurrentUser.GetTaskSet(eventObject.TaskSetId);
                            if (taskSet != null)
                            {
                                var task = taskSet.GetTask(TaskType.WipeLocalHistory);
                                if (task != null)
                                {
                                    var eTask = new ElementsTask(task);
                                    var additionalRegistryKeysElement = eTask.GetElement("additionalRegistryKeys");
                                    var searchRegistryHistoryEvent = new SearchRegistryHistoryEvent(eventObject);
                                    if (searchRegistryHistoryEvent != null)
                                    {
                                        if (additionalRegistryKeysElement == null)
                                        {
                                            searchRegistryHistoryEvent.SearchRegistryHistory.Id = "additionalRegistryKeys";
                                            eTask.AddElement(searchRegistryHistoryEvent.SearchRegistryHistory);
                                        }
                                        else
                                        {
                                            foreach (var element in searchRegistryHistoryEvent.SearchRegistryHistory.SubElements)
                                            {
                                                // Only the first RegKey of each returned sub-element
                                                // is used. For example, a sub-element with
                                                // DisplayName "A" whose first key value is "X" adds
                                                // RegKey Name "A", Value "X".
                                                additionalRegistryKeysElement.AddRegKey(new RegKey()
                                                {
                                                    Name = element.DisplayName,
                                                    Value = element.RegKeys[0].Value
                                                });
                                            }
                                            additionalRegistryKeysElement.DistinctRegKeys();
                                        }
                                    }
                                }
                            }
                        }
                        else if (eventObject.EventName == EventName.NextExecutionTime)
                        {
                            TaskSet taskSet = ComputerState.CurrentUser.GetTaskSet(eventObject.TaskSetId);
                            if (taskSet != null)
                            {
                                var nextExecutionTimeEvent = new NextExecutionTimeEvent(eventObject);
                                if (nextExecutionTimeEvent != null)
                                {
                                    taskSet.Schedule.NextExecutionTime = nextExecutionTimeEvent.NextExecutionTimeStructure.Schedule.NextExecutionTime;
                                }
                            }
                        }
                        else if (eventObject.EventName == EventName.AppSettingsValues)
                        {
                            var appSettingsEvent = new AppSettingsEvent(eventObject);
                            if (appSettingsEvent != null && appSettingsEvent.AppSettingsStructure != null)
                            {
                                AppSettings = appSettingsEvent.AppSettingsStructure;
                            }
                        }
                        else if (eventObject.EventName == EventName.ElementEstimatedTime)
                        {
                            TaskSet taskSet = ComputerState.CurrentUser.GetTaskSet(eventObject.TaskSetId);
                            if (taskSet != null)
                            {
                                ElementEstimatedTimeEvent elementEstimatedTimeEvent = new ElementEstimatedTimeEvent(eventObject);
                                if (elementEstimatedTimeEvent != null)
                                {
                                    var dwwTask = taskSet.GetTask(TaskType.DeleteWithWiping);
                                    if (dwwTask != null)
                                    {
                                        // For each existing element, the first returned element
                                        // with the same Id supplies EstimatedTime. For example, if
                                        // the task has ids 1 and 2 and the reply only has 2, only
                                        // element 2 is updated.
                                        foreach (var element in ((ElementsTask)dwwTask).Elements)
                                        {
                                            TaskElement evtElement = null;
                                            if ((evtElement = elementEstimatedTimeEvent.ElementEstimatedTime.Elements.FirstOrDefault(eventElement => eventElement.Id == element.Id)) != null)
                                            {
                                                element.EstimatedTime = evtElement.EstimatedTime;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (dalObject is SystemEvent)
                    {
                        SystemEvent evt = (SystemEvent)dalObject;
                        switch (evt.Status)
                        {
                            // Sets the stop flag and IsServiceExited, notifies listeners, waits
                            // one second while still holding ModelLock, then queues the
                            // application shutdown. Because of the break, the object also reaches
                            // the common PacketReceived after the type chain, so listeners see it
                            // twice.
                            case SystemEventStatus.StopMessage:
                                _isParseTaskStopRequested = true;
                                IsServiceExited = true;
                                PacketReceived(new PacketReceivedEventArgs(dalObject));
                                Thread.Sleep(1000);
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { Application.Current.Shutdown(); }));
                                break;
                            case SystemEventStatus.Error:
                            case SystemEventStatus.Details:
                                // An error-signaling event drops a tracked request through the
                                // parameterless Remove. The object is raised here and again by the
                                // common PacketReceived below.
                                if (evt.IsErrorSignaling)
                                {
                                    RequestTracker?.Remove();
                                }
                                PacketReceived(new PacketReceivedEventArgs(dalObject));
                                break;
                        }
                    }
                    else if (dalObject is TaskState)
                    {
                        // Searches all users, not just the current one. Within each user, the
                        // first task set with the event's TaskSetId has every task with a matching
                        // TaskId given a clone of the state as MetaState.
                        TaskState evt = (TaskState)dalObject;
                        if (ComputerState.Users != null)
                        {
                            foreach (User user in ComputerState.Users)
                            {
                                if (user.TaskSets != null)
                                {
                                    foreach (var taskSet in user.TaskSets)
                                    {
                                        if (taskSet.Id == evt.TaskSetId)
                                        {
                                            foreach (var task in taskSet.Tasks)
                                            {
                                                if (task.Id == evt.TaskId)
                                                {
                                                    task.MetaState = evt.Clone();
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (dalObject is TaskSetState)
                    {
                        // Only the current user's task sets are looked up. Status, LastStatus and
                        // a clone of the state are copied onto the task set.
                        TaskSetState evt = (TaskSetState)dalObject;

                        TaskSet taskSet = ComputerState.CurrentUser.GetTaskSet(evt.TaskSetId);
                        if (taskSet != null)
                        {
                            taskSet.Status = evt.Status;
                            taskSet.LastStatus = evt.LastStatus;
                            taskSet.MetaState = evt.Clone();
                            // A new run counts from 0, not from the last run's percent.
                            if (evt.Status == TaskSetStatus.Started)
                                taskSet.MetaPercent = 0;
                        }
                    }
                    else if (dalObject is Progress)
                    {
                        Progress evt = (Progress)dalObject;
                        // A Percent of -1 is skipped entirely: the continue leaves the lock and
                        // skips both PacketReceived and the 10 ms pause.
                        if (evt.Percent == -1d)
                            continue;

                        User user;
                        // The user lookup only decides whether to proceed; the task set itself is
                        // taken from CurrentUser, whatever UserId the progress carries.
                        if ((user = ComputerState.GetUser(evt.UserId)) != null)
                        {
                            TaskSet taskSet = ComputerState.CurrentUser.GetTaskSet(evt.TaskSetId);
                            if (taskSet != null)
                            {
                                taskSet.MetaPercent = evt.Percent;

                                // Tasks in the progress are matched to existing tasks by Type, and
                                // only their value properties are copied.
                                if (evt.Tasks != null && evt.Tasks.Count > 0)
                                {
                                    foreach (var newTask in evt.Tasks)
                                    {
                                        Task oldTask = null;
                                        if ((oldTask = taskSet.GetTask(newTask.Type)) != null)
                                        {
                                            oldTask.UpdateValuePublicPropertiesFrom(newTask);
                                        }
                                    }
                                }

                            }
                        }
                    }

                    // Raised while ModelLock is still held, so handlers run on the parse thread
                    // inside the lock.
                    PacketReceived(new PacketReceivedEventArgs(dalObject));
                }

                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Test method is a function that modifies all strings that are NOT received by PipeWorker, but are NOT parsed by ParseTask yet. Used when mocking service parts.
        /// </summary>
        /// <param name="originalReceivedString">Received packet.</param>
        /// <returns>Received packet with some modifications.</returns>
        private string JsonProcessingTestMethod(string originalReceivedString)
        {
            // Returns the string unchanged, so parsing sees exactly what the pipe delivered.
            return originalReceivedString;
        }

        /// <summary>
        /// Consumer loop: on each pass it takes at most one queued string, turns it into one packet
        /// (JSON object) or several (JSON array), and applies them through ParsePacket. It ends
        /// when the stop flag is set or a JsonSerializationException breaks the loop, after which
        /// PipeDataReceived starts a new task on the next data.
        /// </summary>
        private void ParseTaskMethod()
        {
            while (!_isParseTaskStopRequested)
            {
                // Short pause so that an empty queue does not keep the thread fully busy.
                Thread.Sleep(1);
                // Waits until no other thread owns the lock, then releases it at once. Monitor is
                // reentrant, so on a thread that already owns it this passes immediately.
                lock (_receivedStringsLock)
                {
                }

                bool lockTaken = false;
                try
                {
                    // After this call the parse thread keeps _receivedStringsLock; this method
                    // releases it only before leaving the loop on a deserialization failure.
                    // PipeDataReceived releases it only when the thread
                    // raising that event is the one holding it, because Monitor.IsEntered checks
                    // ownership by the calling thread.
                    Monitor.Enter(_receivedStringsLock, ref lockTaken);
                }
                catch (Exception enterException)
                {
                    // The exception is rethrown only when the lock was not acquired; if Enter took
                    // the lock before failing, the loop goes on.
                    if (!lockTaken)
                    {
                        throw enterException;
                    }
                }

                // One string per pass. With an empty queue the loop simply returns to the top.
                if (_receivedStrings.Count > 0)
                {
                    string jsonString = null;
                    IList<BCWipeGUIPacket> packets;
                    lock (_receivedStrings)
                    {
                        jsonString = _receivedStrings.Dequeue();
                    }

                    jsonString = JsonProcessingTestMethod(jsonString);
                    packets = new List<BCWipeGUIPacket>();

                    try
                    {
                        JObject jObject = null;
                        try
                        {
                            // A JSON object parses here. Text that is not a JSON object, for
                            // example text starting with '[', raises JsonReaderException and goes
                            // to the array path.
                            jObject = JObject.Parse(jsonString);
                        }
                        catch (JsonReaderException)
                        {
                            // not a JSON object, try a JSON array
                            try
                            {
                                // Each array element is written back as compact JSON and becomes
                                // its own packet, so "[{...},{...}]" gives two packets. These are
                                // applied at once, and continue skips the single-object path.
                                foreach (JObject elem in JArray.Parse(jsonString))
                                {
                                    packets.Add(new BCWipeGUIPacket(elem.ToString(Newtonsoft.Json.Formatting.None)));
                                }

                                foreach (var packet in packets)
                                {
                                    ParsePacket(packet);
                                }
                                continue;

                            }
                            catch (JsonReaderException)
                            {
                                // Neither object nor array: the raw text is shown, and shutdown is
                                // invoked synchronously on the dispatcher.
                                MessageBox.Show("String received from Task Manager service could not be deserialized as a valid JSON complied to application object model:\n\n" + jsonString,
                                    _displayString.NotLocalize_BCWipe, MessageBoxButton.OK, MessageBoxImage.Hand);
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    Application.Current.Shutdown();
                                }));
                            }
                        }
                        // A single object becomes one packet built from the original string and is
                        // parsed after the try block.
                        if (jObject.Type == JTokenType.Object)
                        {
                            // JSON object
                            packets.Add(new BCWipeGUIPacket(jsonString));
                        }
                        else
                        {
                            // Unsupported
                            throw new NotImplementedException(string.Format("Type of token received is neither JSON object nor JSON array: {0}", jObject.Type));
                        }
                    }
                    catch (JsonSerializationException)
                    {
                        // A JsonSerializationException thrown anywhere in this try is reported
                        // with the raw text, which includes failures while building packets and,
                        // on the array path, while applying them.
                        MessageBox.Show("Data received does not contain JSON that is deserialization-supported by this version of application:\n\n" + jsonString,
                            _displayString.NotLocalize_BCWipe, MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Text containing "eventId" is taken as a reply to the tracker's current
                        // request. That request is removed and listeners are invoked with a null
                        // argument.
                        if (jsonString.Contains("eventId"))
                        {
                            RequestTracker?.Remove(RequestTracker.CurrentRequest.Id);
                            PacketReceived(null);
                        }
                        // Releases every level of ownership this thread built up through repeated
                        // Enter calls, so other threads can take the lock after the loop ends.
                        while (Monitor.IsEntered(_receivedStringsLock))
                        {
                            Monitor.Exit(_receivedStringsLock);
                        }
                        break;
                    }

                    // Packets from the single-object path are applied here, outside the try block,
                    // so their exceptions are not caught by it.
                    foreach (var packet in packets)
                    {
                        ParsePacket(packet);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the license on whichever ComputerState instance is current at the time of the
        /// call.
        /// </summary>
        public void SetLicense(LicenseInfo licenseInfo)
        {
            ComputerState.MetaLicenseInfo = licenseInfo;
        }

        /// <summary>
        /// Handler signatures for PacketReceived and PipeWorkerError.
        /// </summary>
        public delegate void PacketReceivedDelegate(PacketReceivedEventArgs packetReceived);
        public delegate void PipeWorkerErrorDelegate(PipeWorkerErrorEventArgs packetReceived);
    }
}
