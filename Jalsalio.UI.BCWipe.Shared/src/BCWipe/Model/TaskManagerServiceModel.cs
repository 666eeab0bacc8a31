/*
 * Connects a UI process to the Task Manager service over a named pipe and keeps a local copy of
 * the service's state. The Send methods wrap DAL objects in BCWipePacket text and write it through
 * TaskManagerPipeWorker, and many of them also register a request with a RequestTracker so that
 * timeouts can be reported. Incoming text goes the other way: the pipe's data handler queues it,
 * and a background task drains the queue, parses JSON objects or arrays into packets, and applies
 * each contained object under the model lock to the cached ComputerState, AppSettingsSystem and
 * AppSettingsUser. Objects that get applied are announced through PacketReceived, while bad JSON
 * and fatal timeouts are reported through NonWorkingState and pipe connection failures through
 * PipeWorkerError. A ComputerState must arrive before other objects are applied. The system
 * settings reply must come before the user settings reply, because whether AppSettingsSystem is
 * null decides which property a settings reply fills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Task = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model
{
    /// <summary>
    /// Owns one pipe worker, one parse task and, optionally, one RequestTracker. The override
    /// keywords show that InitializeDalStructure and Lock are hooks declared by BaseModel and
    /// filled in here. The dispose pattern stops the parse loop and releases the pipe worker.
    /// </summary>
    public class TaskManagerServiceModel : BaseModel, IDisposable
    {
        /// <summary>
        /// Picks the read pipe name postfix in the constructor. Undefined and BCWipe both leave the
        /// postfix empty, and only UtilityApp turns on the pipe worker's third constructor flag.
        /// </summary>
        public enum DataReceiveMechanism
        {
            Undefined = 0,
            BCWipe = 1,
            PrivacyGuard = 2,
            UtilityApp = 3
        }

        /// <summary>
        /// Postfixes passed to TaskManagerPipeWorker for the PrivacyGuard and UtilityApp
        /// mechanisms, so that each kind of client reads from its own pipe name.
        /// </summary>
        private const string ReadPipeNamePostfixPrivacyGuard = "_privacyGuard";
        private const string ReadPipeNamePostfixUtilityApp = "_utilityApp";
        /// <summary>
        /// Passed unchanged to the pipe worker. It starts as true and the constructor overwrites it
        /// with its argument.
        /// </summary>
        private bool _isForReading = true;

        /// <summary>
        /// Pause after each object in ParsePacket, taken outside the model lock so that other
        /// threads can get the lock between objects.
        /// </summary>
        private const int TimeoutBetweenPacketsParseMs = 5;
        public const int TimeoutPacketSendMs = 100;
        public const int TimeoutSaveAppSettingsUserMs = 200;
        public delegate void PipeWorkerErrorDelegate(PipeWorkerErrorEventArgs packetReceived);
        public delegate void PacketReceivedDelegate(PacketReceivedEventArgs packetReceived);
        public delegate void NonWorkingStateDelegate(NonWorkingStateEventArgs eventArgs);

        public event PipeWorkerErrorDelegate PipeWorkerError;
        public event PacketReceivedDelegate PacketReceived;
        public event NonWorkingStateDelegate NonWorkingState;

        private bool _disposed;
        private int _testComputerStateCount;
        /// <summary>
        /// The constructor starts this as true, so the first ComputerState that arrives is treated
        /// as a preview and does not clear a tracked request. ParsePacket turns it off after that
        /// first one.
        /// </summary>
        private bool _isPreviewComputerStateExpected = true;

        /// <summary>
        /// Created once in the constructor and released by Dispose or the finalizer. Every Send
        /// method writes through it.
        /// </summary>
        private TaskManagerPipeWorker _pipeWorker;
        /// <summary>
        /// Runs ParseReceivedStrings. PipeWorker_PipeDataReceived replaces it with a new task
        /// whenever it finds the old one completed or faulted.
        /// </summary>
        private System.Threading.Tasks.Task _parseReceivedStringsTask;

        private object _receivedStringsQueueLock = new object();
        /// <summary>
        /// Producer/consumer queue of raw pipe strings. The pipe handler enqueues and the parse
        /// loop dequeues, both while holding a lock on the queue object itself.
        /// </summary>
        private Queue<string> _receivedStrings;

        /// <summary>
        /// The same queue instance is handed to RequestTracker, so the tracker's pending requests
        /// live here.
        /// </summary>
        private Queue<Request> _requests;

        /// <summary>
        /// Checked on every pass of the parse loop. Dispose, the finalizer and a StopMessage system
        /// event set it, and PipeWorker_PipeDataReceived clears it again when it restarts the loop.
        /// </summary>
        private bool _isParsingStopRequested;
        
        /// <summary>
        /// Guards all changes to the cached state through the Lock override, so ParsePacket's
        /// updates are serialized against other callers of Lock.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// The event id used by the last session or mode request. SendEventStatusLogOn and
        /// SendEventStatusLogOff fall back to it when called without an id, and a service error
        /// that answers a ComputerState request clears it.
        /// </summary>
        public long? SessionId { get; set; }

        public bool IsJcmClientPresent => BCWipeSoftware.IsJcmClientInstalled;

        public RequestTracker RequestTracker { get; private set; }

        public LicenseInfo LicenseInfo { get; private set; }

        public ComputerState ComputerState { get; private set; }

        public AppSettings AppSettingsSystem { get; set; }

        public AppSettings AppSettingsUser { get; set; }

        public bool IsLicenseValid => LicenseInfo != null && LicenseInfo.IsValid;

        public bool IsServiceStopped { get; private set; }

        /// <summary>
        /// True only when the service has delivered a ComputerState that has a current user, the
        /// user settings have arrived, and the local user has at least one wiping scheme.
        /// </summary>
        public bool IsDalInitializedByService
        {
            get
            {
                if (ComputerState?.CurrentUser != null && AppSettingsUser != null)
                {
                    // The null-conditional chain turns into null when LocalUser or WipingSchemes
                    // is missing. Since null > 0 is false, a missing local user gives false rather
                    // than an exception.
                    return ComputerState.LocalUser?.WipingSchemes?.Count() > default(int);
                }
                
                return false;
            }
        }

        /// <summary>
        /// Builds the pipe worker for the chosen mechanism, wires its events, starts the parse loop
        /// at once, and only creates a RequestTracker when isTracked is true. Without a tracker,
        /// every RequestTracker?. call below does nothing and no timeout events are raised.
        /// </summary>
        public TaskManagerServiceModel(DataReceiveMechanism dataReceiveMechanism = DataReceiveMechanism.Undefined, bool isTracked = true, bool isForReading = true)
        {
            var readPipeNamePostfix = string.Empty;
            switch (dataReceiveMechanism)
            {
                case DataReceiveMechanism.PrivacyGuard:
                    readPipeNamePostfix = ReadPipeNamePostfixPrivacyGuard;
                    break;
                case DataReceiveMechanism.UtilityApp:
                    readPipeNamePostfix = ReadPipeNamePostfixUtilityApp;
                    break;
            }

            _isForReading = isForReading;
            // The third argument is true only for DataReceiveMechanism.UtilityApp.
            _pipeWorker = new TaskManagerPipeWorker(
                    readPipeNamePostfix,
                    _isForReading,
                    (dataReceiveMechanism == DataReceiveMechanism.UtilityApp)
                );
            if (_pipeWorker != null)
            {
                // These handlers run on whatever thread the pipe worker raises its events on.
                // Received data only goes into the queue there, and parsing happens on the parse
                // task.
                _pipeWorker.PipeConnectError += PipeWorker_PipeConnectError;
                _pipeWorker.PipeDataReceived += PipeWorker_PipeDataReceived;
            }

            // Assigning the event fields from inside the class replaces their invocation lists
            // with a delegate built from Functions.Empty1Arg. Handlers that subscribers add later
            // are combined with it.
            PacketReceived = Functions.Empty1Arg.Invoke;
            NonWorkingState = Functions.Empty1Arg.Invoke;
            

            // The queue must exist before the task starts, because ParseReceivedStrings reads
            // _receivedStrings.Count on its first pass.
            _receivedStrings = new Queue<string>();
            // Created and started explicitly rather than through Task.Run.
            // PipeWorker_PipeDataReceived uses the same pattern when it restarts the loop.
            _parseReceivedStringsTask = new System.Threading.Tasks.Task(ParseReceivedStrings);
            _parseReceivedStringsTask.Start();

            _requests = new Queue<Request>();
            if (isTracked)
            {
                // The tracker shares the _requests queue. Its TimeoutElapsed and
                // FatalTimeoutElapsed events turn unanswered requests into synthetic packets or a
                // non-working state.
                RequestTracker = new RequestTracker(_requests);
                RequestTracker.TimeoutElapsed += RequestsTracker_TimeoutElapsed;
                RequestTracker.FatalTimeoutElapsed += RequestTracker_FatalTimeoutElapsed;
            }
        }

        /// <summary>
        /// Finalizer path: asks the parse loop to stop and disposes the pipe worker. It runs only
        /// when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~TaskManagerServiceModel()
        {
            _isParsingStopRequested = true;
            // Task.Dispose throws InvalidOperationException for a task that has not reached a
            // final state, so the task is disposed only when it ran to completion, faulted or was
            // cancelled. A still-running task is left alone.
            if (_parseReceivedStringsTask != null && 
                (_parseReceivedStringsTask.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ||
                _parseReceivedStringsTask.Status == System.Threading.Tasks.TaskStatus.Faulted ||
                _parseReceivedStringsTask.Status == System.Threading.Tasks.TaskStatus.Canceled))
                DebugLogger.Instance.Try(() =>
                {
                    _parseReceivedStringsTask?.Dispose();
                });
            _pipeWorker?.Dispose();
        }

        /// <summary>
        /// Calls SetParent(null) on the root of the received tree. ParsePacket calls this again
        /// after each full replacement or merge of ComputerState.
        /// </summary>
        private void BuildComputerStateParentStructure()
        {
            ComputerState.SetParent(null);
        }

        private void BuildAppSettingsSystemParentStructure()
        {
            AppSettingsSystem.SetParent(null);
        }

        private void BuildAppSettingsUserParentStructure()
        {
            AppSettingsUser.SetParent(null);
        }

        /// <summary>
        /// Rebuilds parent links for all three cached roots. It dereferences each of them, so it
        /// needs ComputerState, AppSettingsSystem and AppSettingsUser to be non-null when it runs.
        /// </summary>
        protected override void InitializeDalStructure()
        {
            BuildComputerStateParentStructure();
            BuildAppSettingsSystemParentStructure();
            BuildAppSettingsUserParentStructure();
        }

        /// <summary>
        /// Routes BaseModel locking through the shared _lock object with a descriptive name.
        /// ParsePacket wraps each object's update in this lock.
        /// </summary>
        public override void Lock(Action action)
        {
            Jalsalio.UI.Windows.Multithreading.Lock(_lock, action, "BCWipe Task Manager service model lock");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern. The _disposed flag makes repeated calls do nothing, and
        /// managed cleanup mirrors the finalizer: stop the loop, dispose the task only in a final
        /// state, then dispose the pipe worker.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Setting the flag only asks the loop to stop. The loop checks it at the top
                    // of its next pass, so a task that is still running usually keeps that state
                    // here and is not disposed.
                    _isParsingStopRequested = true;
                    if (_parseReceivedStringsTask.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ||
                        _parseReceivedStringsTask.Status == System.Threading.Tasks.TaskStatus.Faulted ||
                        _parseReceivedStringsTask.Status == System.Threading.Tasks.TaskStatus.Canceled)
                        DebugLogger.Instance.Try(() =>
                        {
                            _parseReceivedStringsTask.Dispose();
                        });
                    _pipeWorker?.Dispose();
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Called when a tracked request times out. For ComputerState and WipingSchemes requests it
        /// publishes the type's default object, so listeners get a usable value instead of waiting.
        /// Other entity types raise nothing here.
        /// </summary>
        private void RequestsTracker_TimeoutElapsed(Request.TimeoutElapsedEventArgs args)
        {
            switch (args.Request.Info.EntityType)
            {
                case BCWipeRequest.EntityType.ComputerState:
                    PacketReceived?.Invoke(new PacketReceivedEventArgs(ComputerState.GetDefault()));
                    break;
                case BCWipeRequest.EntityType.WipingSchemes:
                    PacketReceived?.Invoke(new PacketReceivedEventArgs(WipingSchemeEvent.GetDefault()));
                    break;
            }
        }

        /// <summary>
        /// A fatal timeout on a request marked critical reports a general non-working state with
        /// its flag set to true. Any other fatal timeout publishes a packet with a null object.
        /// </summary>
        private void RequestTracker_FatalTimeoutElapsed(Request.TimeoutElapsedEventArgs timeoutArgs)
        {
            if (timeoutArgs.Request.IsCritical)
                NonWorkingState?.Invoke(new NonWorkingStateEventArgs(true, NonWorkingStateEventArgs.NonWorkingStateReason.General, null));
            else
                PacketReceived?.Invoke(new PacketReceivedEventArgs(null));
        }

        /// <summary>
        /// Wraps the pipe worker's connection error in the model's own event arguments, so
        /// subscribers never see the pipe worker's types directly.
        /// </summary>
        private void PipeWorker_PipeConnectError(PipeConnectErrorEventArgs error)
        {
            PipeWorkerError?.Invoke(new PipeWorkerErrorEventArgs(error));
        }

        /// <summary>
        /// Runs on the pipe worker's thread. It logs the text and queues it for the parse task
        /// instead of parsing it here.
        /// </summary>
        private void PipeWorker_PipeDataReceived(PipeDataReceivedEventArgs dataReceived)
        {
            DebugLogger.Instance.Log("Service model received" + Environment.NewLine + "  <- " + dataReceived.Data);

            // The parse loop ends by break on bad JSON, on a StopMessage, or by faulting. When
            // that has happened, the stop flag is cleared and a fresh task is started before the
            // new string is queued, so data keeps being processed.
            if (_parseReceivedStringsTask.IsCompleted || _parseReceivedStringsTask.IsFaulted)
            {
                _isParsingStopRequested = false;
                _parseReceivedStringsTask = new System.Threading.Tasks.Task(ParseReceivedStrings);
                _parseReceivedStringsTask.Start();
            }

            // Locks on the queue object itself, matching the lock around Dequeue in
            // ParseReceivedStrings, because Queue<T> is not thread-safe.
            lock (_receivedStrings)
            {
                _receivedStrings.Enqueue(dataReceived.Data);
            }

            if (System.Threading.Monitor.IsEntered(_receivedStringsQueueLock))
                System.Threading.Monitor.Exit(_receivedStringsQueueLock);
        }

        /// <summary>
        /// Drops the tracker, so later Send calls no longer record requests and no timeout events
        /// follow for new requests.
        /// </summary>
        public void SetNotTracked()
        {
            RequestTracker = null;
        }

        /// <summary>
        /// Replaces the stored license, which IsLicenseValid reads.
        /// </summary>
        public void SetLicense(LicenseInfo licenseInfo)
        {
            LicenseInfo = licenseInfo;
        }

        /// <summary>
        /// Asks the exported BCWipe licensing function to fill a temporary file, reads that file as
        /// a JSON object, and turns it into a LicenseInfo. DebugLogger.Instance.Try is given three
        /// delegates: the work, an exception filter that accepts every exception, and a final step
        /// that deletes the file and applies the license only if parsing succeeded.
        /// </summary>
        public void ApplyCurrentLicense()
        {
            string filePath = null;
            JObject jLicenseInfo = null;
            LicenseInfo licenseInfo = null;
            DebugLogger.Instance.Try(
                        () =>
                        {
                            string tempFilePath = null;
                            try
                            {
                                // Path.GetTempFileName creates an empty file and returns its path.
                                // If that throws an IOException, tempFilePath stays null and the
                                // later null check turns this into a SoftwareException.
                                tempFilePath = Path.GetTempFileName();
                            }
                            catch (IOException ex)
                            {
                                DebugLogger.Instance.Log(ex);
                            }

                            object idLicenseInfoJson = null;

                            try
                            {
                                // The licensing call runs through
                                // DllExports.BCWipe.ExecuteExported. Its return value is only
                                // checked for null, and the license data itself is read from the
                                // file afterwards.
                                DllExports.BCWipe.ExecuteExported(
                                    () =>
                                    {
                                        idLicenseInfoJson = DllExports.BCWipe.GetLicenseInfoJson(tempFilePath);
                                    }
                                );
                            }
                            catch (DllNotFoundException ex)
                            {
                                DebugLogger.Instance.Log(ex);
                                throw new SoftwareException(ex);
                            }
                            catch (System.Reflection.TargetInvocationException ex)
                            {
                                DebugLogger.Instance.Log(ex);
                                throw new SoftwareException(ex);
                            }

                            // Both a result from the licensing call and a usable temp path are
                            // needed. Without either one, the file cannot hold a license to read.
                            if (idLicenseInfoJson == null || tempFilePath == null)
                                throw new SoftwareException("No valid license returned by licensing engine");

                            // filePath is assigned only after both checks pass, and the final
                            // delegate deletes only a file named by filePath.
                            filePath = tempFilePath;

                            using (var sr = new StreamReader(filePath))
                            {
                                // An empty file means the licensing engine wrote nothing, so this
                                // case is reported as no license applied instead of being passed
                                // to JObject.Parse.
                                if (sr.EndOfStream)
                                    throw new SoftwareException("No valid license applied");

                                jLicenseInfo = JObject.Parse(sr.ReadToEnd());
                            }
                        },
                        (Exception ex) => true,
                        () =>
                        {
                            // Deletion failures are contained by their own Try, so a locked temp
                            // file does not stop the license from being applied below.
                            if (!string.IsNullOrEmpty(filePath))
                            {
                                DebugLogger.Instance.Try
                                    (
                                        () =>
                                        {
                                            File.Delete(filePath);
                                        }
                                    );
                            }

                            // The license changes only when the JSON was parsed. After any earlier
                            // failure, LicenseInfo keeps its previous value.
                            if (jLicenseInfo != null)
                            {
                                licenseInfo = jLicenseInfo.ToObject<LicenseInfo>();
                                SetLicense(licenseInfo);
                            }
                        }
                    );
        }

        /// <summary>
        /// Background consumer loop. It polls the queue every millisecond, takes one string per
        /// pass, turns it into one or more BCWipePackets, and hands each packet to ParsePacket. A
        /// break inside the loop ends the task, and the pipe handler restarts it on the next
        /// incoming data.
        /// </summary>
        private void ParseReceivedStrings()
        {
            while (!_isParsingStopRequested)
            {
                System.Threading.Thread.Sleep(1);

                lock (_receivedStringsQueueLock)
                {
                }

                bool isReceivedStringsQueueLocked = false;
                var originalCultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
                try
                {
                    // 4070 - in this case we shall use invariant culture because we want to have the same behavior 
                    // independent of the user setting. So we want to have "." as a decimal dividing letter independent
                    // of currently used culture
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

                    System.Threading.Monitor.Enter(_receivedStringsQueueLock, ref isReceivedStringsQueueLocked);
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.Log(ex);
                    if (!isReceivedStringsQueueLocked)
                        throw ex;
                }
                finally
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(originalCultureInfo);
                    if (isReceivedStringsQueueLocked)
                        System.Threading.Monitor.Exit(_receivedStringsQueueLock);
                }

                // This loop is the only place that dequeues, so a positive count read here without
                // the lock still holds when Dequeue runs.
                if (_receivedStrings.Count > default(int))
                {
                    string receivedString = null;
                    lock (_receivedStrings)
                    {
                        receivedString = _receivedStrings.Dequeue();
                    }

                    receivedString = JsonProcessingTestMethod(receivedString);

                    IList<BCWipePacket> packetsReceived = new List<BCWipePacket>();
                    try
                    {
                        JObject testJObject = null;

                        // A single JSON object is the normal case. Newtonsoft's JObject.Parse
                        // throws JsonReaderException for a top-level array as well as for
                        // malformed text, so arrays take the fallback path below.
                        try
                        {
                            testJObject = JObject.Parse(receivedString);
                        }
                        catch (JsonReaderException)
                        {
                            // Array case: each element becomes its own packet, and all packets are
                            // parsed in order. For example, text holding an array of two objects
                            // gives two BCWipePackets and two ParsePacket calls.
                            try
                            {
                                JArray jArray = JArray.Parse(receivedString);
                                foreach (JObject jObject in jArray)
                                {
                                    packetsReceived.Add(new BCWipePacket(jObject.ToString(Formatting.None)));
                                }

                                foreach (BCWipePacket packet in packetsReceived)
                                {
                                    ParsePacket(packet);
                                }

                                // The array's packets have already been handled, so continue skips
                                // the single-object handling at the end of this pass.
                                continue;
                            }
                            catch (JsonReaderException)
                            {
                                // The text is neither an object nor an array. The problem is
                                // logged, listeners get a non-working state with its flag set to
                                // false and the InvalidJsonReceived reason, and the most recent
                                // tracked request is dropped, since no reply to it can be matched.
                                string message = string.Format("String received from Task Manager service could not be deserialized as a valid JSON:\n{0}", receivedString);
                                DebugLogger.Instance.Log(message);
                                NonWorkingState?.Invoke(new NonWorkingStateEventArgs(false, NonWorkingStateEventArgs.NonWorkingStateReason.InvalidJsonReceived, "Invalid JSON received"));
                                RequestTracker?.Remove(RequestTracker.LastRequest.Id);
                                // Ends the loop, so the parse task completes and any strings still
                                // queued wait until the next received data restarts the task.
                                break;
                            }
                        }

                        if (testJObject.Type == JTokenType.Object)
                        {
                            packetsReceived.Add(new BCWipePacket(receivedString));
                        }
                        else
                        {
                            throw new NotImplementedException(string.Format("Type of token received is neither JSON object nor JSON array: {0}", testJObject.Type));
                        }
                    }
                    catch (JsonSerializationException)
                    {
                        string message = string.Format("Data received does not contain JSON deserialization-supported by this version of application:\n{0}", receivedString);
                        DebugLogger.Instance.Log(message);

                        // A settings reply that includes the volumes-on-SSD section is answered
                        // with a locally built AppSettingsValues event, and the last tracked
                        // request is removed first.
                        if (receivedString.Contains("appSettingsValues"))
                        {
                            if (receivedString.Contains("volumesOnSSD"))
                            {
                                RequestTracker?.Remove(RequestTracker.LastRequest.Id);

                                // The event's settings have no junk-file notification and no logs
                                // location. Running it through ParsePacket applies it exactly as a
                                // received settings reply would be applied.
                                AppSettings errAppSettings = new AppSettings();
                                errAppSettings.NotificationTypes = new NotificationTypes();
                                errAppSettings.NotificationTypes.JunkFiles = null;
                                errAppSettings.LogsLocation = null;
                                Event error = new Event();
                                error.EventName = EventName.AppSettingsValues;
                                error.InternalAppSettingsStructure = errAppSettings;

                                ParsePacket(new BCWipePacket(error));
                            }
                        }
                        else if (receivedString.Contains("eventId"))
                        {
                            // For other unreadable event replies, the last request is dropped and
                            // PacketReceived is raised with null event arguments rather than with
                            // arguments that hold a null object.
                            RequestTracker?.Remove(RequestTracker.LastRequest.Id);

                            PacketReceived?.Invoke(null);
                        }
                        // Both branches end the loop after the failure, in the same way as the
                        // invalid-JSON case.
                        break;
                    }

                    // Only the single-object path reaches here. The array path has already parsed
                    // its packets and used continue.
                    foreach (BCWipePacket packet in packetsReceived)
                    {
                        ParsePacket(packet);
                    }
                }
            }
        }

        /// <summary>
        /// Applies each object in a packet to the cached state, one object at a time under the
        /// model lock. Each object first clears its matching tracked request, then runs through a
        /// type-specific update, and finally PacketReceived is raised with the applied object or
        /// with a replacement built here. A return inside the lambda skips only the current
        /// object's notification, not the rest of the packet.
        /// </summary>
        private void ParsePacket(BCWipePacket packet)
        {
            foreach (BCWipeFamilyJsonDalObject obj in packet.Objects)
            {
                Lock(() =>
                {
                    BCWipeFamilyJsonDalObject result = obj;

                    // Any object implementing IEvent is a reply to a tracked request, identified
                    // by Request.GetUniqueId of its EventId. A null unique id is passed on as an
                    // empty string.
                    if (typeof(IEvent).IsAssignableFrom((obj as BCWipeFamilyJsonDalObject).GetType()))
                    {
                        if (obj is ComputerState)
                        {
                            // Worked case: right after construction the flag is true, so the first
                            // ComputerState only clears the flag. The second and later ones remove
                            // their request and also pass the ComputerState entity type.
                            if (!_isPreviewComputerStateExpected)
                                RequestTracker?.Remove(Request.GetUniqueId((obj as IEvent).EventId) ?? "", BCWipeRequest.EntityType.ComputerState);
                            else
                                _isPreviewComputerStateExpected = false;
                        }
                        else
                            RequestTracker?.Remove(Request.GetUniqueId((obj as IEvent).EventId) ?? "");
                    }

                    if (obj is ComputerState)
                    {
                        ComputerState structure = obj as ComputerState;

                        // First, receving of ComputerState is expected...
                        if (ComputerState == null)
                            ComputerState = new ComputerState();

                        // EntireAll replaces the whole cached state. The old instance is cleared
                        // first, and then the new one gets this model and fresh parent links.
                        // Difference merges only public value and reference properties into the
                        // existing instance. Any other type is logged and changes nothing.
                        if (structure.Type == ComputerStateType.EntireAll)
                        {
                            ComputerState.Clear();

                            ComputerState = structure;
                            ComputerState.Model = this;
                            BuildComputerStateParentStructure();
                        }
                        else if (structure.Type == ComputerStateType.Difference)
                        {
                            ComputerState.UpdateValuePublicPropertiesFrom(structure);
                            ComputerState.UpdateReferencePublicPropertiesFrom(structure);
                            BuildComputerStateParentStructure();
                        }
                        else
                        {
                            DebugLogger.Instance.Log("Received ComputerState with type " + structure.Type);
                        }
                    }
                    else if (ComputerState == null)
                    {
                        // Every non-ComputerState update below needs a cached ComputerState. Until
                        // one arrives, such objects are dropped without a PacketReceived
                        // notification.
                        return;
                    }
                    else
                    {
                        // Copies both users' wiping-scheme data into the cached current and local
                        // users, looked up by each user's id in the event.
                        if (obj is WipingSchemeEvent)
                        {
                            User currentUser = ComputerState.CurrentUser;
                            User wipingSchemesCurrentUser = (obj as WipingSchemeEvent).GetUser(currentUser.Id);
                            currentUser.UpdateValuePublicPropertiesFrom(wipingSchemesCurrentUser);
                            currentUser.UpdateReferencePublicPropertiesFrom(wipingSchemesCurrentUser);
                            User localUser = ComputerState.LocalUser;
                            User wipingSchemesLocalUser = (obj as WipingSchemeEvent).GetUser(localUser.Id);
                            localUser.UpdateValuePublicPropertiesFrom(wipingSchemesLocalUser);
                            localUser.UpdateReferencePublicPropertiesFrom(wipingSchemesLocalUser);
                        }
                        else if (obj is Event)
                        {
                            // Merges a registry search result into the current user's
                            // WipeLocalHistory task of the named task set. If the task has no
                            // element with id additionalRegistryKeys yet, the whole result element
                            // is added under that id. Otherwise its keys are appended and then
                            // deduplicated.
                            if ((obj as Event).EventName == EventName.SearchRegistryHistory)
                            {
                                TaskSet taskSet = ComputerState.CurrentUser.GetTaskSet((obj as Event).TaskSetId.Value);
                                if (taskSet != null)
                                {
                                    Task taskElement = taskSet.GetTask(Task.TaskType.WipeLocalHistory);
                                    if (taskElement != null)
                                    {
                                        ElementsTask task = new ElementsTask(taskElement);
                                        TaskElement mainTaskElement = task.GetElement("additionalRegistryKeys");
                                        SearchRegistryHistoryEvent searchRegistryHistory = new SearchRegistryHistoryEvent(obj as Event);
                                        if (searchRegistryHistory != null)
                                        {
                                            if (mainTaskElement == null)
                                            {
                                                searchRegistryHistory.SearchRegistryHistory.Id = "additionalRegistryKeys";
                                                task.AddElement(searchRegistryHistory.SearchRegistryHistory);
                                            }
                                            else
                                            {
                                                foreach (TaskSubElement eventSubElement in searchRegistryHistory.SearchRegistryHistory.SubElements)
                                                {
                                                    // Each sub-element adds one key made from its
                                                    // display name and the value of its first RegKey.
                                                    mainTaskElement.AddRegKey(new RegKey() { Name = eventSubElement.DisplayName, Value = eventSubElement.RegKeys[0].Value });
                                                }
                                                mainTaskElement.DistinctRegKeys();
                                            }
                                        }
                                    }
                                }
                            }
                            else if ((obj as Event).EventName == EventName.NextExecutionTime)
                            {
                                // Copies the service-calculated next execution time into the
                                // matching task set of the current user, but only when that task
                                // set has a schedule.
                                if ((obj as Event).TaskSetId.HasValue)
                                {
                                    TaskSet taskSet = ComputerState.CurrentUser.GetTaskSet((obj as Event).TaskSetId.Value);
                                    if (taskSet != null)
                                    {
                                        NextExecutionTimeEvent netEvent = new NextExecutionTimeEvent(obj as Event);
                                        if (netEvent != null && taskSet.Schedule != null)
                                            taskSet.Schedule.NextExecutionTime = netEvent.NextExecutionTimeStructure.Schedule.NextExecutionTime;
                                    }
                                }
                            }
                            else if ((obj as Event).EventName == EventName.AppSettingsValues)
                            {
                                // Settings replies are routed by whether system settings are
                                // already cached. The Get methods null the matching property
                                // before asking, so a system request followed by a user request
                                // fills AppSettingsSystem first and AppSettingsUser second.
                                AppSettingsEvent appSettingsEvent = new AppSettingsEvent(obj as Event);
                                if (appSettingsEvent.AppSettingsStructure != null)
                                {
                                    if (AppSettingsSystem == null)
                                    {
                                        // First response should be system application settings - this state is a beginning
                                        AppSettingsSystem = appSettingsEvent.AppSettingsStructure;
                                        AppSettingsSystem.Model = this;
                                        BuildAppSettingsSystemParentStructure();
                                    }
                                    else
                                    {
                                        AppSettingsUser = appSettingsEvent.AppSettingsStructure;
                                        AppSettingsUser.Model = this;
                                        BuildAppSettingsUserParentStructure();
                                        // Invalid sections are replaced with defaults, and their
                                        // DefaultedOnReceive flags record that this happened. The
                                        // published result is then rebuilt around the corrected
                                        // settings, so subscribers see the repaired copy and not
                                        // the raw event.
                                        if (AppSettingsUser.IsInvalid)
                                        {
                                            if (AppSettingsUser.IsInvalidSectionNotifications)
                                            {
                                                DebugLogger.Instance.Log("Invalid user application settings notifications section received");
                                                AppSettingsUser.DefaultSectionNotifications();
                                                AppSettingsUser.IsSectionNotificationsDefaultedOnReceive = true;
                                            }
                                            if (AppSettingsUser.IsInvalidSectionLogFiles)
                                            {
                                                DebugLogger.Instance.Log("Invalid user application settings log files section received");
                                                AppSettingsUser.DefaultSectionLogFiles();
                                                AppSettingsUser.IsSectionLogFilesDefaultedOnReceive = true;
                                            }
                                            BuildAppSettingsUserParentStructure();
                                            result = new AppSettingsEvent() { EventId = (obj as Event).EventId, EventName = EventName.AppSettingsValues, AppSettingsStructure = AppSettingsUser };
                                        }
                                    }
                                }
                                else
                                {
                                    // The service had no settings stored. Defaults are built and
                                    // sent back as a save, and the property is reset to null, so
                                    // the same system or user slot is filled by the service's next
                                    // reply.
                                    if (AppSettingsSystem == null)
                                    {
                                        DebugLogger.Instance.Log("Null system application settings received");
                                        AppSettingsSystem = new AppSettings();
                                        AppSettingsSystem.Model = this;
                                        AppSettingsSystem.DefaultAppSettingsSystem();
                                        BuildAppSettingsSystemParentStructure();
                                        SendEventAppSettingsSystemSave((obj as Event).EventId, AppSettingsSystem);
                                        AppSettingsSystem = null;
                                    }
                                    else
                                    {
                                        DebugLogger.Instance.Log("Null user application settings received");
                                        AppSettingsUser = new AppSettings();
                                        AppSettingsUser.Model = this;
                                        AppSettingsUser.DefaultAppSettingsUser();
                                        BuildAppSettingsUserParentStructure();
                                        SendEventAppSettingsUserSave((obj as Event).EventId, AppSettingsUser);
                                        AppSettingsUser = null;
                                    }

                                    // Subscribers get an AppSettingsValues event with the same id
                                    // whose settings are marked IsEmpty, instead of the null
                                    // structure.
                                    AppSettingsEvent app = new AppSettingsEvent();
                                    app.EventId = (obj as Event).EventId;
                                    app.EventName = EventName.AppSettingsValues;
                                    app.AppSettingsStructure = new AppSettings();
                                    app.AppSettingsStructure.IsEmpty = true;
                                    result = app;
                                }
                            }
                            else if ((obj as Event).EventName == EventName.ElementEstimatedTime)
                            {
                                // Updates estimated times on the current user's DeleteWithWiping
                                // task in the named task set. Elements are matched by Id, and
                                // elements missing from the reply keep their old EstimatedTime.
                                if ((obj as Event).TaskSetId.HasValue)
                                {
                                    TaskSet task = ComputerState.CurrentUser.GetTaskSet((obj as Event).TaskSetId.Value);
                                    if (task != null)
                                    {
                                        ElementEstimatedTimeEvent est = new ElementEstimatedTimeEvent(obj as Event);
                                        if (est != null)
                                        {
                                            Task taskValue = task.GetTask(Task.TaskType.DeleteWithWiping);
                                            if (taskValue != null)
                                            {
                                                ElementsTask deleteWithWiping = taskValue as ElementsTask;
                                                if (deleteWithWiping != null)
                                                {
                                                    foreach (TaskElement element in deleteWithWiping.Elements)
                                                    {
                                                        TaskElement newElement = null;
                                                        if ((newElement = est.ElementEstimatedTime.Elements.FirstOrDefault(eventElement => eventElement.Id == element.Id)) != null)
                                                        {
                                                            element.EstimatedTime = newElement.EstimatedTime;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if ((obj as Event).EventName == EventName.CheckSystemRestore)
                            {
                                // Applies a system-restore state to cached volumes, in order of
                                // precedence: all volumes when IsForAllVolumes is set, otherwise
                                // the volume whose MountPoint matches, otherwise the volume found
                                // through VolumeIndex.
                                var checkSystemRestoreEvent = new CheckSystemRestoreEvent(obj as Event);

                                if (checkSystemRestoreEvent != null &&
                                    checkSystemRestoreEvent.SystemRestoreSetting != null &&
                                    ComputerState.Volumes != null)
                                {
                                    if (checkSystemRestoreEvent.SystemRestoreSetting.IsForAllVolumes)
                                    {
                                        foreach (var volume in ComputerState.Volumes)
                                        {
                                            volume.MetaIsSystemRestoreActive = checkSystemRestoreEvent.SystemRestoreSetting.IsActive;
                                        }
                                    }
                                    else if (checkSystemRestoreEvent.SystemRestoreSetting.VolumeMountPoint != null)
                                    {
                                        var volume = ComputerState.Volumes.FirstOrDefault(v => v.MountPoint == checkSystemRestoreEvent.SystemRestoreSetting.VolumeMountPoint);

                                        if (volume != null)
                                        {
                                            volume.MetaIsSystemRestoreActive = checkSystemRestoreEvent.SystemRestoreSetting.IsActive;
                                        }
                                    }
                                    else if (checkSystemRestoreEvent.SystemRestoreSetting.VolumeIndex.HasValue)
                                    {
                                        // Indexes above 26 are ignored. Otherwise the setting
                                        // converts its index to a mount point, and the volume with
                                        // that MountPoint is updated.
                                        if (checkSystemRestoreEvent.SystemRestoreSetting.VolumeIndex.Value <= 26)
                                        {
                                            var mountPoint = checkSystemRestoreEvent.SystemRestoreSetting.GetVolumeMountPointByIndex();
                                            var volume = ComputerState.Volumes.FirstOrDefault(v => v.MountPoint == mountPoint);

                                            if (volume != null)
                                            {
                                                volume.MetaIsSystemRestoreActive = checkSystemRestoreEvent.SystemRestoreSetting.IsActive;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // System events carry service status rather than a reply to one
                            // request. The Error and Details cases both add their own
                            // PacketReceived call, on top of the general notification at the end
                            // of the lambda.
                            if (obj is SystemEvent)
                            {
                                switch ((obj as SystemEvent).Status)
                                {
                                    case SystemEventStatus.Error:
                                        {
                                            // An error-signaling event removes a tracked request
                                            // through the tracker's parameterless Remove.
                                            if ((obj as SystemEvent).IsErrorSignaling)
                                            {
                                                RequestTracker?.Remove();
                                            }

                                            // When the latest tracked request is a ComputerState
                                            // request, the session did not start, so SessionId is
                                            // cleared and a later parameterless
                                            // SendEventStatusLogOn has no id to fall back on.
                                            if (RequestTracker?.LastRequest?.Info != null)
                                            {
                                                Request.Information request = RequestTracker?.LastRequest?.Info;
                                                if ((BCWipeRequest.Action)request.Action == BCWipeRequest.Action.Requesting && (BCWipeRequest.EntityType)request.EntityType == BCWipeRequest.EntityType.ComputerState)
                                                {
                                                    SessionId = null;
                                                }
                                            }

                                            var ex = (obj as SystemEvent);
                                            // The source log's line breaks are indented with tabs
                                            // so the service's log reads as one block under the
                                            // message.
                                            if (ex.SrcLog != null)
                                                DebugLogger.Instance.Log("Task Manager service error: " + (obj as SystemEvent).Message + "\n\t" + (obj as SystemEvent).SrcLog.Replace("\n", "\n\t"));
                                            else
                                                DebugLogger.Instance.Log("Task Manager service error: " + (obj as SystemEvent).Message);

                                            PacketReceived?.Invoke(new PacketReceivedEventArgs(obj));
                                        }
                                        break;
                                    case SystemEventStatus.Details:
                                        {
                                            if ((obj as SystemEvent).IsErrorSignaling)
                                            {
                                                RequestTracker?.Remove();
                                            }

                                            if (RequestTracker?.LastRequest?.Info != null)
                                            {
                                                Request.Information request = RequestTracker?.LastRequest?.Info;
                                                if ((BCWipeRequest.Action)request.Action == BCWipeRequest.Action.Requesting && (BCWipeRequest.EntityType)request.EntityType == BCWipeRequest.EntityType.ComputerState)
                                                {
                                                    SessionId = null;
                                                }
                                            }

                                            PacketReceived?.Invoke(new PacketReceivedEventArgs(obj));
                                        }
                                        break;
                                    // The service announced that it is stopping. The parse loop
                                    // stops after this pass, and IsServiceStopped stays true. New
                                    // pipe data would still restart the loop in
                                    // PipeWorker_PipeDataReceived.
                                    case SystemEventStatus.StopMessage:
                                        {
                                            DebugLogger.Instance.Log("Task Manager service signalized stopped");
                                            _isParsingStopRequested = true;
                                            IsServiceStopped = true;
                                            PacketReceived?.Invoke(new PacketReceivedEventArgs(obj));
                                        }
                                        break;
                                }
                            }
                            else if (obj is TaskState)
                            {
                                // Searches every user's task sets for the reported TaskSetId.
                                // Every task whose Id equals the numeric TaskType gets a clone of
                                // the state, and the search for that user stops after the first
                                // matching task set.
                                if (ComputerState.Users != null)
                                {
                                    foreach (User user in ComputerState.Users)
                                    {
                                        if (user.TaskSets != null)
                                        {
                                            foreach (TaskSet taskSet in user.TaskSets)
                                            {
                                                if (taskSet.Id == (obj as TaskState).TaskSetId)
                                                {
                                                    foreach (Task task in taskSet.Tasks)
                                                    {
                                                        if (task.Id == (int)(obj as TaskState).TaskType)
                                                        {
                                                            task.MetaState = (obj as TaskState).Clone();
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (obj is TaskSetState)
                            {
                                // Only the current user's task sets are searched. Status,
                                // LastStatus and a clone of the full state are copied onto the
                                // match.
                                TaskSet taskSet = ComputerState.CurrentUser?.GetTaskSet((obj as TaskSetState).TaskSetId);
                                if (taskSet != null)
                                {
                                    taskSet.Status = (obj as TaskSetState).Status;
                                    taskSet.LastStatus = (obj as TaskSetState).LastStatus;
                                    taskSet.MetaState = (obj as TaskSetState).Clone();
                                }
                            }
                            else if (obj is Progress)
                            {
                                // A progress value equal to Progress.InternalPercent is dropped,
                                // and no notification is raised for it.
                                if ((obj as Progress).Percent == Progress.InternalPercent)
                                    return;

                                // The reported user must exist in the cached state, but the task
                                // set is then looked up on the current user.
                                User user = ComputerState.GetUser((obj as Progress).UserId);
                                if (user != null)
                                {
                                    TaskSet taskSet = ComputerState.CurrentUser.GetTaskSet((obj as Progress).TaskSetId);
                                    if (taskSet != null)
                                    {
                                        taskSet.MetaPercent = (obj as Progress).Percent;

                                        if ((obj as Progress).Tasks != null)
                                        {
                                            if ((obj as Progress).Tasks.Count > default(int))
                                            {
                                                foreach (Task task in (obj as Progress).Tasks)
                                                {
                                                    Task taskToUpdate = null;
                                                    // Each task listed in the progress update copies its
                                                    // value properties onto the task of the same type in
                                                    // the task set. Listed types that are missing from
                                                    // the set are skipped.
                                                    if ((taskToUpdate = taskSet.GetTask(task.Type)) != null)
                                                    {
                                                        taskToUpdate.UpdateValuePublicPropertiesFrom(task);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // result is usually the received object itself. The settings branch may have
                    // replaced it with a repaired or empty settings event.
                    PacketReceived?.Invoke(new PacketReceivedEventArgs(result));
                });
                System.Threading.Thread.Sleep(TimeoutBetweenPacketsParseMs);
            }
        }

        private string JsonProcessingTestMethod(string originalReceivedString)
        {
            string result = originalReceivedString;

            if (result.Contains("computerState"))
            {
                if (_testComputerStateCount == 0)
                {
                    _testComputerStateCount = 1;
                }
                else if (_testComputerStateCount == 1)
                {
                    _testComputerStateCount = 2;
                }
            }

            return result;
        }

        /// <summary>
        /// Every outgoing message goes through here: the DAL object is wrapped in a BCWipePacket,
        /// its string form is written to the pipe, and the text is logged.
        /// </summary>
        private void SendDalObjectSerialized(BCWipeFamilyJsonDalObject dalObject)
        {
            BCWipePacket packet = new BCWipePacket(dalObject);
            string data = packet.ToString();

            _pipeWorker.WriteMessage(data, false);

            DebugLogger.Instance.Log("Service model sent" + Environment.NewLine + "  -> " + data);
        }

        /// <summary>
        /// The task-set commands send an Event for the current user's SID and then track the
        /// request under the event id, with the task set id as the entity name, so a reply or a
        /// timeout can be matched to it.
        /// </summary>
        public void SendDeleteTaskSet(long eventId, long taskSetId)
        {
            Event message = new Event();
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.TaskSetId = taskSetId;
            message.EventName = EventName.DeleteTaskSet;
            message.MessageType = 0;

            SendDalObjectSerialized(message);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Deleting, BCWipeRequest.EntityType.TaskSet)
            {
                EntityName = string.Format("{0}", taskSetId)
            };
            // The request is added after the write, so it is tracked only once the message has
            // been handed to the pipe worker.
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        public void SendEventStartTaskSet(long eventId, long taskSetId)
        {
            Event message = new Event();
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.TaskSetId = taskSetId;
            message.EventName = EventName.StartTaskSet;
            message.MessageType = 0;

            SendDalObjectSerialized(message);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Starting, BCWipeRequest.EntityType.TaskSet)
            {
                EntityName = string.Format("{0}", taskSetId)
            };
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        public void SendEventStopTaskSet(long eventId, long taskSetId)
        {
            Event message = new Event();
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.TaskSetId = taskSetId;
            message.EventName = EventName.StopTaskSet;
            message.MessageType = 0;

            SendDalObjectSerialized(message);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Stopping, BCWipeRequest.EntityType.TaskSet)
            {
                EntityName = string.Format("{0}", taskSetId)
            };
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// The detailed-log and edit-mode toggles are sent without tracking, so no timeout or reply
        /// matching applies to them.
        /// </summary>
        public void SendEventDetailedLogOn(long eventId, long taskSetId)
        {
            Event message = new Event();
            message.EventName = EventName.DetailedLogOn;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.TaskSetId = taskSetId;
            message.MessageType = 0;
            SendDalObjectSerialized(message);
        }

        public void SendEventDetailedLogOff(long eventId, long taskSetId)
        {
            Event message = new Event();
            message.EventName = EventName.DetailedLogOff;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.TaskSetId = taskSetId;
            message.MessageType = 0;
            SendDalObjectSerialized(message);
        }

        public void SendEventEditModeOn(long eventId, long taskSetId)
        {
            Event message = new Event();
            message.EventName = EventName.EditModeOn;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.TaskSetId = taskSetId;
            message.MessageType = 0;
            SendDalObjectSerialized(message);
        }

        public void SendEventEditModeOff(long eventId, long taskSetId)
        {
            Event message = new Event();
            message.EventName = EventName.EditModeOff;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.TaskSetId = taskSetId;
            message.MessageType = 0;
            SendDalObjectSerialized(message);
        }

        /// <summary>
        /// Starting a mode begins a new session: SessionId becomes this event id, pending requests
        /// are cleared, and a ComputerState request is tracked. With isCritical set, a fatal
        /// timeout on it raises NonWorkingState instead of a null packet.
        /// </summary>
        public void SendEventPrivacyGuardModeOn(long eventId, bool isCritical = false)
        {
            Event message = new Event();
            message.EventName = EventName.PrivacyGuardModeOn;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            SendDalObjectSerialized(message);

            SessionId = eventId;
            RequestTracker?.Clear();
            Request.Information info = new Request.Information(BCWipeRequest.Action.Requesting, BCWipeRequest.EntityType.ComputerState);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info, isCritical));
        }

        /// <summary>
        /// Turning a mode off is sent without tracking and leaves SessionId unchanged.
        /// </summary>
        public void SendEventPrivacyGuardModeOff(long eventId)
        {
            Event message = new Event();
            message.EventName = EventName.PrivacyGuardModeOff;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            SendDalObjectSerialized(message);
        }

        public void SendEventNotificationModeOn(long eventId, bool isCritical = false)
        {
            Event message = new Event();
            message.EventName = EventName.NotificationModeOn;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            SendDalObjectSerialized(message);

            SessionId = eventId;
            RequestTracker?.Clear();
            Request.Information info = new Request.Information(BCWipeRequest.Action.Requesting, BCWipeRequest.EntityType.ComputerState);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info, isCritical));
        }

        public void SendEventNotificationModeOff(long eventId)
        {
            Event message = new Event();
            message.EventName = EventName.NotificationModeOff;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            SendDalObjectSerialized(message);
        }

        /// <summary>
        /// Asks the service for every wiping scheme of the current and local users. The users are
        /// sent as clones that serialize only their ids. Nothing is sent or tracked when there is
        /// no current user, and a timeout publishes WipingSchemeEvent.GetDefault.
        /// </summary>
        public void SendRequestWipingSchemes(long eventId)
        {
            WipingSchemeEvent structure = new WipingSchemeEvent();
            structure.EventId = eventId;
            structure.Date = DateTime.Now;
            structure.EventName = WipingSchemeEventType.GetAllSchemes;

            // Both user ids come from the cached state, so this needs a ComputerState to have
            // arrived first.
            if (ComputerState == null)
                throw new InvalidOperationException("Computer state is null - unable to request wiping schemes");

            if (ComputerState.CurrentUser != null)
            {
                User currentUser = ComputerState.CurrentUser.Clone();
                currentUser.IsIdOnlySerialization = true;
                structure.AddUser(currentUser);
                User localUser = ComputerState.LocalUser.Clone();
                localUser.IsIdOnlySerialization = true;
                structure.AddUser(localUser);

                SendDalObjectSerialized(structure);

                Request.Information info = new Request.Information(BCWipeRequest.Action.Requesting, BCWipeRequest.EntityType.WipingSchemes);
                RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
            }
        }

        /// <summary>
        /// Action starts the connection/session to BCWipe service. eventId shall be the RDP sessionId, or the identifier of local session to be able to process the RDP/Session events.
        /// </summary>
        /// <param name="eventId">
        /// Null value by default, it is set internally to eventId we have used during last connection.
        /// </param>
        public void SendEventStatusLogOn(long? eventId = null, bool isCritical = false)
        {
            // With no argument, the id of the previous session is reused. If SessionId is also
            // null, eventId.Value below throws InvalidOperationException before anything is sent.
            if (!eventId.HasValue)
                eventId = SessionId;

            // SessionId is cleared while the message is built and sent, and set again only after
            // the send returns.
            SessionId = null;

            Event message = new Event();
            message.EventName = EventName.StatusLogOn;
            message.Id = eventId.Value;
            message.UserId = UserIdentities.GetCurrentUserSID();
            // The log-on message always carries TaskSetId -1.
            message.TaskSetId = -1;
            message.MessageType = 0;
            SendDalObjectSerialized(message);

            SessionId = eventId;
            // As with the mode-on methods, pending requests are dropped and the new session's
            // ComputerState request is tracked, marked critical if asked.
            RequestTracker?.Clear();
            Request.Information info = new Request.Information(BCWipeRequest.Action.Requesting, BCWipeRequest.EntityType.ComputerState);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId.Value), info, isCritical));
        }

        /// <summary>
        /// The parameter default of -1 means no task set, in which case the message's TaskSetId is
        /// left unset. As with log-on, a null eventId with a null SessionId throws at
        /// eventId.Value.
        /// </summary>
        public void SendEventStatusLogOff(long? eventId = null, long taskSetId = -1)
        {
            if (!eventId.HasValue)
                eventId = SessionId;

            Event message = new Event();
            message.EventName = EventName.StatusLogOff;
            message.Id = eventId.Value;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;

            if (taskSetId != -1)
                message.TaskSetId = taskSetId;

            SendDalObjectSerialized(message);

            // The session ends locally as soon as the log-off has been written, without waiting
            // for a reply.
            SessionId = null;
        }

        /// <summary>
        /// Saves a transparent-wiping task into the local user's first transparent-wiping task set.
        /// A minimal SaveTask ComputerState is built with one user and one task set that copies
        /// only the id and display name, plus clones of the options and the task.
        /// </summary>
        public void SendSaveTransparentWiping(long eventId, Task task, TaskSetOptions options)
        {
            TaskSet taskSet = null;
            // Throws InvalidOperationException when the local user has no task set of this type,
            // because there is then no id to save under.
            TaskSet[] taskSets = ComputerState.LocalUser.GetTaskSets(Task.TaskType.TransparentWiping);
            if (taskSets != null && taskSets.Length > default(int))
            {
                taskSet = taskSets.First();
            }
            else
            {
                throw new InvalidOperationException("No transparent wiping task set exists of Local user");
            }

            TaskSet taskSetWithTask = new TaskSet();
            taskSetWithTask.Id = taskSet.Id;
            taskSetWithTask.DisplayName = taskSet.DisplayName;

            taskSetWithTask.Options = options.Clone();
            taskSetWithTask.AddTask(task.Clone());

            User user = new User(ComputerState.LocalUser.Id);
            user.AddTaskSet(taskSetWithTask);

            ComputerState dalObject = new ComputerState();
            dalObject.EventId = eventId;
            dalObject.Type = ComputerStateType.SaveTask;
            dalObject.AddUser(user);

            SendDalObjectSerialized(dalObject);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Saving, BCWipeRequest.EntityType.TransparentWiping);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Same shape as the transparent-wiping save, for the swap-file task set. Options are set
        /// to null, and the task is added without calling Clone on it.
        /// </summary>
        public void SendSaveSwapFileEncryption(long eventId, Task task)
        {
            TaskSet taskSet = null;
            TaskSet[] taskSets = ComputerState.LocalUser.GetTaskSets(Task.TaskType.SwapFileEncryption);
            if (taskSets != null && taskSets.Length > default(int))
            {
                taskSet = taskSets.First();
            }
            else
            {
                throw new InvalidOperationException("No swap file encryption task set exists of Local user");
            }

            TaskSet taskSetWithTask = new TaskSet();
            taskSetWithTask.Id = taskSet.Id;
            taskSetWithTask.DisplayName = taskSet.DisplayName;
            taskSetWithTask.Options = null;
            taskSetWithTask.AddTask(task);

            User user = new User(ComputerState.LocalUser.Id);
            user.AddTaskSet(taskSetWithTask);

            ComputerState dalObject = new ComputerState();
            dalObject.EventId = eventId;
            dalObject.Type = ComputerStateType.SaveTask;
            dalObject.AddUser(user);

            SendDalObjectSerialized(dalObject);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Saving, BCWipeRequest.EntityType.SwapFileEncryption);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends the given task set under the current user's id as a SaveTask ComputerState and
        /// tracks it with the task set id as the entity name.
        /// </summary>
        public void SendSaveTaskSet(long eventId, TaskSet taskSet)
        {
            User user = new User(ComputerState.CurrentUser.Id);
            user.AddTaskSet(taskSet);

            ComputerState dalObject = new ComputerState();
            dalObject.EventId = eventId;
            dalObject.Type = ComputerStateType.SaveTask;
            dalObject.AddUser(user);
            SendDalObjectSerialized(dalObject);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Saving, BCWipeRequest.EntityType.TaskSet)
            {
                EntityName = string.Format("{0}", taskSet.Id)
            };
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends user settings from which SSD notifications for unknown or invalid volumes have
        /// been removed. The caller's instance keeps its full list, because only the clone is
        /// pruned.
        /// </summary>
        public void SendEventAppSettingsUserSave(long eventId, AppSettings appSettings)
        {
            // First clone the structure to be sent
            AppSettings notifySettings = appSettings.Clone();

            // Then remove invalid volumes (mount points) from NotificationsOnSsd
            if (notifySettings.NotificationTypes != null && notifySettings.NotificationTypes.VolumesOnSsd != null)
            {
                IList<NotificationType> volumesOnSsdNotificationsTypesToRemove = new List<NotificationType>();
                foreach (NotificationType volumesOnSsdNotifType in notifySettings.NotificationTypes.VolumesOnSsd)
                {
                    IList<string> ssdVolumePathsToRemove = new List<string>();

                    if (volumesOnSsdNotifType.SsdVolumePaths != null)
                    {
                        foreach (string ssdVolumePath in volumesOnSsdNotifType.SsdVolumePaths)
                        {
                            // A path is kept only if some cached volume's Path occurs within it
                            // and that volume is not invalid. For example, if only one of two
                            // listed paths contains a valid volume's Path, just that one remains.
                            Volume volumeToCompare = ComputerState.Volumes.FirstOrDefault(v => ssdVolumePath.Contains(v.Path));

                            if (volumeToCompare == null || volumeToCompare.IsInvalid)
                            {
                                ssdVolumePathsToRemove.Add(ssdVolumePath);
                            }
                        }

                        // Removals are gathered first and applied after the loop, because removing
                        // from a list while enumerating it throws InvalidOperationException.
                        foreach (var item in ssdVolumePathsToRemove)
                        {
                            volumesOnSsdNotifType.SsdVolumePaths.Remove(item);
                        }

                        // A notification type whose paths have all been removed is dropped as a
                        // whole. Types with a null path list are kept.
                        if (volumesOnSsdNotifType.SsdVolumePaths.Count <= 0)
                        {
                            volumesOnSsdNotificationsTypesToRemove.Add(volumesOnSsdNotifType);
                        }
                    }
                }

                foreach (var item in volumesOnSsdNotificationsTypesToRemove)
                {
                    notifySettings.NotificationTypes.VolumesOnSsd.Remove(item);
                }
            }

            // Then serialize the cloned object which does not contain invalid volumes (mount points) from NotificationsOnSsd
            AppSettingsEvent message = new AppSettingsEvent();

            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            message.AppSettingsStructure = notifySettings;

            SendDalObjectSerialized(message);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Saving, BCWipeRequest.EntityType.ApplicationSettings);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// The system settings save is sent under the "System" user id, and the given instance is
        /// serialized as it is.
        /// </summary>
        public void SendEventAppSettingsSystemSave(long eventId, AppSettings appSettings)
        {
            AppSettingsEvent message = new AppSettingsEvent();
            message.Id = eventId;
            message.UserId = "System";
            message.MessageType = 0;
            message.AppSettingsStructure = appSettings;
            SendDalObjectSerialized(message);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Saving, BCWipeRequest.EntityType.ApplicationSettings);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Tracked as a registry search. ParsePacket merges the reply into the current user's
        /// WipeLocalHistory task.
        /// </summary>
        public void SendEventSearchRegistryHistory(long eventId, long taskSetId)
        {
            Event message = new Event();
            message.EventName = EventName.SearchRegistryHistory;
            message.Id = eventId;
            message.TaskSetId = taskSetId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            SendDalObjectSerialized(message);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Searching, BCWipeRequest.EntityType.RegistryForHistory);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// With a schedule, the service calculates the next run for that schedule, which is sent as
        /// a clone. The overload below sends only the task set id.
        /// </summary>
        public void SendEventNextExecutionTime(long eventId, Schedule schedule, long? taskSetId)
        {
            // First clone the schedule to be sent
            Schedule scheduleClone = schedule.Clone();

            // Then serialize the cloned object
            NextExecutionTimeEvent message = new NextExecutionTimeEvent();
            message.EventName = EventName.NextExecutionTime;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            message.InternalNextExecutionTimeStructure = new NextExecutionTime() { TaskId = taskSetId, Schedule = scheduleClone };
            SendDalObjectSerialized(message);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Calculating, BCWipeRequest.EntityType.TaskNextExecutionTime);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        public void SendEventNextExecutionTime(long eventId, long? taskSetId)
        {
            NextExecutionTimeEvent message = new NextExecutionTimeEvent();
            message.EventName = EventName.NextExecutionTime;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            message.InternalNextExecutionTimeStructure = new NextExecutionTime() { TaskId = taskSetId };
            SendDalObjectSerialized(message);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Calculating, BCWipeRequest.EntityType.TaskNextExecutionTime);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Reports volumes for reserved space using clones of the given volumes. The request is not
        /// tracked, so no reply is matched or timed out.
        /// </summary>
        public void SendEventReservedSpace(long eventId, IList<Volume> volumes)
        {
            IList<Volume> volumesToSend = new List<Volume>();
            foreach (var volume in volumes)
            {
                volumesToSend.Add(volume.Clone());
            }

            ReservedSpaceEvent message = new ReservedSpaceEvent();
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            message.InternalReservedSpaceStructure = new ReservedSpace() { Volumes = volumesToSend };
            SendDalObjectSerialized(message);
        }

        /// <summary>
        /// AppSettingsUser is cleared after sending, so IsDalInitializedByService turns false until
        /// the reply arrives. Because AppSettingsSystem stays non-null, ParsePacket routes that
        /// reply into AppSettingsUser.
        /// </summary>
        public void SendEventAppSettingsUserGet(long eventId)
        {
            AppSettingsEvent message = new AppSettingsEvent();
            message.EventName = EventName.AppSettingsGet;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            SendDalObjectSerialized(message);

            AppSettingsUser = null;
            Request.Information info = new Request.Information(BCWipeRequest.Action.Retrieving, BCWipeRequest.EntityType.ApplicationSettings);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Clearing AppSettingsSystem makes ParsePacket treat the next settings reply as system
        /// settings.
        /// </summary>
        public void SendEventAppSettingsSystemGet(long eventId)
        {
            AppSettingsEvent message = new AppSettingsEvent();
            message.EventName = EventName.AppSettingsGet;
            message.Id = eventId;
            message.UserId = "System";
            message.MessageType = 0;
            SendDalObjectSerialized(message);

            AppSettingsSystem = null;
            Request.Information info = new Request.Information(BCWipeRequest.Action.Retrieving, BCWipeRequest.EntityType.ApplicationSettings);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Tracked as a ComputerState retrieval. ParsePacket applies the reply to the cached
        /// volumes.
        /// </summary>
        public void SendEventCheckSystemRestore(long eventId, CheckSystemRestore systemRestoreSetting)
        {
            CheckSystemRestoreEvent message = new CheckSystemRestoreEvent();
            message.EventName = EventName.CheckSystemRestore;
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            message.SystemRestoreSetting = systemRestoreSetting;
            SendDalObjectSerialized(message);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Retrieving, BCWipeRequest.EntityType.ComputerState);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Sends clones of the elements so that the reply can be matched back by element Id.
        /// ParsePacket copies the estimates onto the current user's DeleteWithWiping task.
        /// </summary>
        public void SendEventElementEstimatedTime(long eventId, IList<TaskElement> elements)
        {
            List<TaskElement> elementsToSend = new List<TaskElement>();
            foreach (var element in elements)
            {
                elementsToSend.Add(element.Clone());
            }

            ElementEstimatedTimeEvent message = new ElementEstimatedTimeEvent();
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.MessageType = 0;
            message.InternalElementEstimatedTimeStructure = new ElementEstimatedTime() { Elements = elementsToSend };
            SendDalObjectSerialized(message);

            Request.Information info = new Request.Information(BCWipeRequest.Action.Calculating, BCWipeRequest.EntityType.EstimatedTime);
            RequestTracker?.Add(new Request(Request.GetUniqueId(eventId), info));
        }

        /// <summary>
        /// Copies the notification's task, type, trigger and element ids into the message together
        /// with the new state. Like the other toggles, it is not tracked.
        /// </summary>
        public void SendEventSetNotificationTriggerState(long eventId, Notification notification, bool state)
        {
            SetNotificationTriggerStateEvent message = new SetNotificationTriggerStateEvent();
            message.Id = eventId;
            message.UserId = UserIdentities.GetCurrentUserSID();
            message.TaskId = notification.TaskId;
            message.TypeId = notification.TypeId;
            message.TriggerId = notification.TriggerId;
            message.JsonElementId = notification.ElementId;
            message.State = state;
            SendDalObjectSerialized(message);
        }
    }
}
