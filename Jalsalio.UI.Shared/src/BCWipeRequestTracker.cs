/*
 * Watches a FIFO queue of requests sent to the Task Manager service with a one-second timer. Only
 * the head is checked. Once more than 15 seconds pass since its last check, TimeoutElapsed fires
 * and the check time resets. The third lapse, about 45 seconds after creation, dequeues it and
 * raises FatalTimeoutElapsed. Callers enqueue with Add and take the head off with Remove when its
 * reply arrives. The caller supplies the queue, and its monitor guards every access.
 */
using System;
using System.Timers;
using Jalsalio.UI.Utils;
using System.Collections.Generic;
using Jalsalio.UI.Windows;

namespace Jalsalio.UI.Shared
{
    public class TimeoutElapsedEventArgs
    {
        public Request Request { get; set; }

        public TimeoutElapsedEventArgs(Request request)
        {
            Request = request;
        }
    }

    public class Request
    {
        /// <summary>
        /// The event id as a plain number string, e.g. 42 gives "42".
        /// </summary>
        public static string GetUniqueId(long eventId)
        {
            return String.Format("{0}", eventId);
        }

        public string Id { get; set; }

        /// <summary>
        /// Timeouts are measured from this value. It starts at construction and resets after each
        /// warning.
        /// </summary>
        public DateTime LastCheckDateTime { get; set; }

        public System.DateTime DateTime { get; set; }
        public string Name { get; set; }
        public Type Type { get; set; }
        /// <summary>
        /// -1 means no assigned time was given.
        /// </summary>
        public long AssignedTime { get; set; } = -1;
        public long WarnedTimes { get; set; }

        public Request(string id, string name, Type type = null, long assignedTime = -1)
        {
            Id = id;
            Name = name;
            Type = type;
            WarnedTimes = 0;
            DateTime = DateTime.Now;
            LastCheckDateTime = DateTime.Now;
            AssignedTime = assignedTime;
        }
    }

    public class RequestTracker
    {
        private readonly int CheckTimeoutMs = 1000;
        private readonly TimeSpan RequestTimeout = new TimeSpan(0, 0, 15);
        private readonly int MaxWarnedTimes = 2;
        /// <summary>
        /// Shared with whoever passed it in and used as the lock object.
        /// </summary>
        private Queue<Request> _requests { get; set; }
        private System.Timers.Timer _timer { get; set; }


        public delegate void TimeoutElapsedDelegate(TimeoutElapsedEventArgs packetReceived);
        public event TimeoutElapsedDelegate TimeoutElapsed;

        public delegate void FatalTimeoutElapsedDelegate(TimeoutElapsedEventArgs packetReceived);
        public event FatalTimeoutElapsedDelegate FatalTimeoutElapsed;

        

        public RequestTracker(Queue<Request> requests)
        {
            _requests = requests ?? throw new ArgumentException("Requests cannot be null", "requests");
            // No-op handlers let both events be raised without a null check.
            TimeoutElapsed = (obj) => { return; };
            FatalTimeoutElapsed = (obj) => { return; };

            _timer = new Timer(CheckTimeoutMs);
            _timer.Elapsed += _timer_Elapsed;
            _timer.Enabled = true;
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_requests)
            {
                if (_requests.Count > 0)
                {
                    Request currentRequest = _requests.Peek();

                    // Add does not reject null, so the head may be null and is then skipped.
                    if (currentRequest != null && (DateTime.Now - currentRequest.LastCheckDateTime) > RequestTimeout)
                    {
                        // Post-increment: with WarnedTimes at 0 and then 1 the request only warns;
                        // at 2 it is dropped, so the third lapse is fatal.
                        if (currentRequest.WarnedTimes++ >= MaxWarnedTimes)
                        {
                            _requests.Dequeue(); // Skip since they says this service doesn't want to work 
                            Logger.Instance.Log("Request \"" + currentRequest.Name + "\" to Task Manager service could not have been processed.");

                            try
                            {
                                // Also drops the next queued entry when it is a repeat of the
                                // failed request (same id); other requests are kept.
                                if (_requests.Count > 0 && _requests.Peek()?.Id == currentRequest.Id)
                                    _requests.Dequeue(); // Skip repeat action
                            }
                            catch { }

                            // Raised while the queue is still locked, so other threads calling Add
                            // or Remove wait until handlers return.
                            FatalTimeoutElapsed((new TimeoutElapsedEventArgs(currentRequest)));
                        }
                        else
                        {
                            currentRequest.LastCheckDateTime = DateTime.Now;

                            if (currentRequest.AssignedTime != -1)
                            {
                                string.Format("Assigned time: {0}", currentRequest.AssignedTime);
                            }

                            bool removeRequest = false;
                            Logger.Instance.Log("Request \"" + currentRequest.Name + "\" to Task Manager service takes too long to respond.");

                            if (removeRequest)
                            {
                                try
                                {
                                    _requests.Dequeue(); // Skip since they says this service doesn't want to work 
                                }
                                catch { }
                            }

                            // The request stays at the head, so the next lapse counts against it
                            // again.
                            TimeoutElapsed((new TimeoutElapsedEventArgs(currentRequest)));
                        }
                    }
                }
            }

            _timer.Start();
        }

        /// <summary>
        /// Switching Enabled off and on restarts the one-second countdown after the queue is
        /// emptied.
        /// </summary>
        public void Clear()
        {
            lock (_requests)
            {
                _requests.Clear();
            }
            _timer.Enabled = false;
            _timer.Enabled = true;
        }

        public void Add(Request request)
        {
            lock (_requests)
            {
                _requests.Enqueue(request);
            }
        }

        /// <summary>
        /// Dequeues only when the head has this id. An id matching a later entry leaves the queue
        /// unchanged.
        /// </summary>
        public void Remove(string requestId)
        {
            lock (_requests)
            {
                if (_requests.Count > 0 && _requests.Peek().Id == requestId)
                {
                    _requests.Dequeue();
                }
            }
        }

        /// <summary>
        /// Drops the head whatever its id.
        /// </summary>
        public void Remove()
        {
            lock (_requests)
            {
                if (_requests.Count > 0)
                {
                    _requests.Dequeue();
                }
            }
        }

        /// <summary>
        /// The head without removing it, or null when the queue is empty.
        /// </summary>
        public Request CurrentRequest
        {
            get
            {
                lock (_requests)
                {
                    return _requests.Count > 0 ? _requests.Peek() : null;
                }
            }
        }
    }
}
