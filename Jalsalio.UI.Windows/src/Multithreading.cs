using System;
using System.Threading;
using System.Threading.Tasks;

namespace Jalsalio.UI.Windows
{
    /// <summary>
    /// Provides multithreading deadlock avoidance
    /// </summary>
    public static class Multithreading
    {
        /// <summary>
        /// Gets maximum successive invocation attempts
        /// </summary>
        private static int MaxInvokeIterations = 10;

        /// <summary>
        /// Invokes the given function iteratevely, while that function doesn't return true or invocation exceeds "iteration" parameter
        /// </summary>
        /// <param name="function">The function to be invoked</param>
        /// <param name="iterations">The number of attempts</param>
        /// <param name="timeoutMs">The time period between called functions, in milliseconds</param>
        public static void IterativelyInvoke(Func<bool> function, int iterations = 3, int timeoutMs = 1000)
        {
           // The task is started and not returned, so callers cannot await it and any exception
           // thrown by the function goes unobserved.
           new Task(() =>
            {
                // The bound is inclusive, so iterations = 3 gives up to 4 calls; the cap below
                // limits any request to 11 calls.
                for (var i = 0; i <= iterations; i++)
                {
                    if (i > MaxInvokeIterations)
                    {
                        break;
                    }

                    if (function() == true)
                    {
                        break;
                    }
                    // It sleeps only after a false result, so a success on the first call returns
                    // at once, and the last failed call is still followed by one sleep.
                    Thread.Sleep(timeoutMs);
                }
            }).Start();
        }

        /// <summary>
        /// Locks the specified object, if it is not locked; otherwise invokes the specified action 
        /// </summary>
        /// <param name="lock">The object to be locked</param>
        /// <param name="action">The action</param>
        /// <param name="lockName">The lock name</param>
        public static void Lock(object @lock, Action action, string lockName = null)
        {
            // Monitor.IsEntered only reports whether the current thread holds the lock, so this
            // branch runs the action re-entrantly and never waits for another thread.
            if (IsLocked(@lock))
            {
                action();
                return;
            }
            lock (@lock)
            {
                action();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the specified object is locked
        /// </summary>
        /// <param name="lock">The object</param>
        /// <returns></returns>
        public static bool IsLocked(object @lock)
        {
            return Monitor.IsEntered(@lock);
        }
    }
}
