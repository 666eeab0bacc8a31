/*
 * Converts the mouse position to screen coordinates. Runs an action and rethrows any exception it
 * raises as a new Exception that carries the original's details as text, on the application's
 * dispatcher thread if there is one, otherwise on the calling thread.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;

namespace Jalsalio.UI.WPF
{
    public class Utils
    {
        public static Point GetAbsoluteMousePosition(Window windowMouseWithin)
        {
            // Mouse.GetPosition is relative to the window, and PointToScreen maps that point to
            // screen coordinates.
            return windowMouseWithin.PointToScreen(System.Windows.Input.Mouse.GetPosition(windowMouseWithin));
        }



        public static void ThrowInDispatcherThread(Exception ex)
        {
            // The original is not attached as InnerException, so its type, stack trace and inner
            // exception survive only as message text.
            Exception wrapperException = new Exception(ex.GetType().Name + ": " + ex.Message + " ->" + Environment.NewLine + ex.StackTrace + Environment.NewLine + $"{ex.InnerException}");

            if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
            {
                // The delegate throws the wrapper inside a synchronous Invoke on the dispatcher
                // thread.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { throw wrapperException; });
            }
            else
            {
                throw wrapperException;
            }
        }

        public static void ExecuteThrowingInDispatcher(Action action)
        {
            try
            {
                // A null action does nothing and throws nothing.
                action?.Invoke();
            }
            catch (Exception e)
            {
                ThrowInDispatcherThread(e);
            }
        }
    }
}
