using Jalsalio.UI.Utils.Exceptions;
using System;
using System.Reflection;

namespace Jalsalio.UI.Windows.DllExports
{
    /// <summary>
    /// Base of the static wrappers around native libraries. A wrapper names its library in
    /// FileName and runs its imports inside ExecuteExported, hiding both with its own.
    /// </summary>
    public class DllExport
    {
        /// <summary>
        /// File name of the wrapped library; each wrapper hides it with its own.
        /// </summary>
        public static string FileName => null;

        /// <summary>
        /// Runs the native calls inside callWrapper for a library named by no wrapper.
        /// </summary>
        public static void ExecuteExported(Action callWrapper) => ExecuteExported(FileName, callWrapper);

        /// <summary>
        /// Runs the native calls inside callWrapper. A missing library passes on as
        /// DllNotFoundException, which the callers report as a missing component themselves. A
        /// library that lacks the function called belongs to another build than this installation:
        /// that is thrown as a TargetInvocationException around a CorruptInstallationException.
        /// </summary>
        public static void ExecuteExported(string fileName, Action callWrapper)
        {
            try
            {
                callWrapper();
            }
            catch (EntryPointNotFoundException ex)
            {
                throw new TargetInvocationException(fileName + " exported function call failed",
                    new CorruptInstallationException(ex.Message));
            }
        }
    }
}
