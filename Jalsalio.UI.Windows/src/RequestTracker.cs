/*
 * Watches a shared queue of requests and warns when the oldest one waits too long. A
 * System.Timers.Timer fires every second, and each tick looks only at the head of the queue. Each
 * time ten seconds pass without an answer, the tick raises TimeoutElapsed. After two such warnings
 * it dequeues the request and raises FatalTimeoutElapsed. Callers enqueue with Add and dequeue
 * with Remove, and every access locks on the queue object itself.
 */
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;

using System;
using System.Collections.Generic;
using System.Timers;

namespace Jalsalio.UI.Windows
{
    public class RequestTracker
    {
        public delegate void TimeoutElapsedDelegate(Request.TimeoutElapsedEventArgs packetReceived);
        public delegate void FatalTimeoutElapsedDelegate(Request.TimeoutElapsedEventArgs packetReceived);
        public event TimeoutElapsedDelegate TimeoutElapsed;
        public event FatalTimeoutElapsedDelegate FatalTimeoutElapsed;

        int CheckTimeoutMs = 1000;
        TimeSpan RequestTimeout = new TimeSpan(0, 0, 10); // 10 secs
        /// <summary>
        /// WarnedTimes is compared before it is incremented, so a request gets two warnings and
        /// fails on the third timeout, about 30 seconds after creation if it sits at the head
        /// throughout.
        /// </summary>
        int MaxWarnedTimes = 2;

        private Queue<Request> _requests;
        private Timer _timer;

        /// <summary>
        /// The caller's queue is used as-is and locked on, so other code touching the same queue
        /// should lock on it too. Both events start with a no-op handler, so they can be raised
        /// without a null check.
        /// </summary>
        public RequestTracker(Queue<Request> requests)
        {
            _requests = requests ?? throw new ArgumentException("Requests cannot be null", "requests");
            TimeoutElapsed = new TimeoutElapsedDelegate(Functions.Empty1Arg);
            FatalTimeoutElapsed = new FatalTimeoutElapsedDelegate(Functions.Empty1Arg);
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
                    Request request = _requests.Peek();

                    if (request != null)
                    {
                        // Trace: WarnedTimes 0 and 1 fail the test, are incremented and give a
                        // warning with a fresh window; at 2 the request is dequeued as fatal.
                        if (DateTime.Now - request.LastCheckDateTime > RequestTimeout)
                        {
                            if (request.WarnedTimes++ >= MaxWarnedTimes)
                            {
                                _requests.Dequeue();

                                DebugLogger.Instance.Log("Request \"" + request.Info.ToString() + "\" could not have been processed", DebugLogger.LogLevel.Testing);
                                // Both events are raised inside the lock on the timer's thread. A
                                // handler may call back into this tracker on that thread because
                                // the lock is re-entrant, while other threads wait until it
                                // returns.
                                FatalTimeoutElapsed(new Request.TimeoutElapsedEventArgs(request));
                            }
                            else
                            {
                                request.LastCheckDateTime = DateTime.Now;
                                DebugLogger.Instance.Log("Request \"" + request.Info.ToString() + "\" takes too long to respond", DebugLogger.LogLevel.Testing);
                                TimeoutElapsed(new Request.TimeoutElapsedEventArgs(request));
                            }
                        }
                    }
                }
            }

            _timer.Start();
        }

        /// <summary>
        /// Stops the timer while the queue is emptied, then restarts it, which begins a fresh
        /// one-second interval.
        /// </summary>
        public void Clear()
        {
            _timer.Enabled = false;
            lock (_requests)
            {
                _requests.Clear();
            }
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
        /// Only the head is considered: a request further back with the same id stays queued.
        /// </summary>
        public void Remove(string requestId, object entityType = null)
        {
            lock (_requests)
            {
                if (_requests.Count > 0)
                {
                    Request request = _requests.Peek();
                    if (request.Id == requestId)
                    {
                        if (entityType != null || request.Info != null || request.Info.EntityType == entityType)
                        {
                            _requests.Dequeue();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the head without checking its id.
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
        /// Returns the head of the queue, the oldest request still pending, or null when the queue
        /// is empty.
        /// </summary>
        public Request LastRequest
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
