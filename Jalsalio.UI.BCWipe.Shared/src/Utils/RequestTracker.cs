/*
 * Tracks outstanding requests in a shared queue and raises timeout events when the request at the
 * head waits too long. A timer fires every second and inspects only the head. After 10 seconds
 * without a check it warns and restarts the wait, and on the third overdue check it drops the
 * request and raises the fatal event. Callers enqueue with Add and take the head off with Remove
 * once it is answered, and all queue access locks the queue instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalsalio.UI.Windows;

namespace Jalsalio.UI.BCWipe.Shared.Utils {
  public class TimeoutElapsedEventArgs {
    public Request Request { get; set; }
    public TimeoutElapsedEventArgs(Request request) {
      this.Request = request;
    }
  }
  public class Request {
    /// <summary>
    /// The id is the decimal text of eventId, so 42 becomes "42", and Remove(string) matches
    /// against that text.
    /// </summary>
    public static string GetUniqueId(long eventId) {
      return $"{eventId}";
    }
    public bool IsCritical { get; set; }
    public long AssignedTime { get; set; } = -1;
    public Information Info { get; set; }
    public string Id { get; set; }
    public DateTime LastCheckDateTime { get; set; }
    public DateTime DateTime { get; set; }
    public long WarnedTimes { get; set; }
    public Request(string id, Information info, bool isCritical = false, long assignedTime = -1) {
      this.IsCritical = isCritical;
      this.Info = info;
      this.Id = id;
      this.WarnedTimes = 0;
      // Both stamps start at construction, not at enqueue, so any time spent before Add counts
      // toward the first timeout.
      this.DateTime = DateTime.Now;
      this.LastCheckDateTime = DateTime.Now;
      this.AssignedTime = assignedTime;
    }
    public class Information {
      public Object Type { get; set; }
      public Object EntityType { get; set; }
      public string EntityName { get; set; }
      /// <summary>
      /// TrimEnd drops the trailing spaces left by empty parts, so a null EntityType and EntityName
      /// give just the Type text.
      /// </summary>
      public override string ToString() {
        return $"{Type} {EntityType} {EntityName}".TrimEnd();
      }
    }
  }
  public class RequestTracker {
    public delegate void TimeoutElapsedDelegate(TimeoutElapsedEventArgs packetReceived);
    public delegate void FatalTimeoutElapsedDelegate(TimeoutElapsedEventArgs packetReceived);
    public event TimeoutElapsedDelegate TimeoutElapsed;
    public event FatalTimeoutElapsedDelegate FatalTimeoutElapsed;
    private readonly int CheckTimeoutMs = 1000;
    private readonly TimeSpan RequestTimeout = new TimeSpan(0, 0, 10);
    private readonly int MaxWarnedTimes = 2;
    private Queue<Request> _requests;
    private System.Timers.Timer _timer;
    public RequestTracker(Queue<Request> requests) {
      // The caller's queue is kept by reference and locked on, so code that touches the same queue
      // without locking it races with the timer thread.
      this._requests = requests ?? throw new ArgumentException("Requests cannot be null", nameof(requests));
      // No-op handlers let both events be raised without a null check.
      this.TimeoutElapsed = obj => { };
      this.FatalTimeoutElapsed = obj => { };
      this._timer = new System.Timers.Timer(CheckTimeoutMs);
      this._timer.Elapsed += _timer_Elapsed;
      this._timer.Enabled = true;
    }
    private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
      lock (_requests) {
        if (_requests.Count > 0) {
          Request request = _requests.Peek();
          if (request != null) {
            if (DateTime.Now - request.LastCheckDateTime > RequestTimeout) {
              // The post-increment compares the old count. Checks with 0 and 1 warn and the check
              // with 2 is fatal, so a request stuck at the head is dropped after about 30 seconds
              // plus the one-second timer granularity.
              if (request.WarnedTimes++ >= MaxWarnedTimes) {
                _requests.Dequeue();
                Logger.Instance.Log($"Request \"{request.Info.ToString()}\" to Task Manager service could not have been processed.");
                // Handlers run on the timer thread while the lock is held. Monitor locks are
                // reentrant, so a handler calling Remove on this thread does not deadlock.
                FatalTimeoutElapsed(new TimeoutElapsedEventArgs(request));
              } else {
                request.LastCheckDateTime = DateTime.Now;
                Logger.Instance.Log($"Request \"{request.Info.ToString()}\" to Task Manager service takes too long to respond.");
                TimeoutElapsed(new TimeoutElapsedEventArgs(request));
              }
            }
          }
        }
      }
      this._timer.Start();
    }
    /// <summary>
    /// Setting Enabled to false and then true restarts the one-second interval once the queue has
    /// been emptied.
    /// </summary>
    public void Clear() {
      lock (_requests) {
        this._requests.Clear();
      }
      this._timer.Enabled = false;
      this._timer.Enabled = true;
    }
    public void Add(Request request) {
      lock (_requests) {
        this._requests.Enqueue(request);
      }
    }
    public void Remove(string requestId) {
      lock (_requests) {
        // Only the head is removed, and only when its Id matches, so a matching request further
        // back stays queued.
        if (_requests.Count > 0 && _requests.Peek().Id == requestId) {
          this._requests.Dequeue();
        }
      }
    }
    public void Remove() {
      lock (_requests) {
        if (_requests.Count > 0) {
          this._requests.Dequeue();
        }
      }
    }
    /// <summary>
    /// Returns the head without removing it, or null when the queue is empty.
    /// </summary>
    public Request CurrentRequest {
      get {
        lock (_requests) {
          return _requests.Count > 0 ? _requests.Peek() : null;
        }
      }
    }
  }
}
