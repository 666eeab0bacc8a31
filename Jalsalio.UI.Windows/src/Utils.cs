using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.Windows.DllExports;

using System;
using System.Globalization;
using System.Threading;
using System.Windows;

namespace Jalsalio.UI.Windows
{
    /// <summary>
    /// Threading helpers for the current thread.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Affects only the calling thread's UI culture, which drives resource lookup. The
        /// formatting culture, CurrentCulture, is unchanged. A null argument sets the invariant
        /// culture.
        /// </summary>
        public static void SetCurrentThreadUICulture(CultureInfo cultureInfo = null)
        {
            if (cultureInfo == null)
            {
                cultureInfo = CultureInfo.InvariantCulture;
            }
            // Microsoft documentation says:
            // Note: Although the .NET Framework supports creating a CultureInfo object based on the language
            // identifier of a specific neutral (non-language) culture, using this identifier may not
            // retrieve a CultureInfo object that is expected or desired.For example, retrieving the value
            // of the TextInfo.OEMCodePage property of a CultureInfo object that is based on a neutral
            // culture may not be valid.
            // Use specific culture!
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }

        /// <summary>
        /// Calls a function of the named native library and returns its result. A missing library
        /// passes on as DllNotFoundException; any other failure is logged, errorMessage (if given)
        /// is shown, and the result is null.
        /// </summary>
        public static object InvokeDllFunction(string dllFileName, Func<object> function, string errorMessage = null)
        {
            object result = null;
            try
            {
                DllExport.ExecuteExported(dllFileName, () => result = function());
            }
            catch (Exception ex) when (!(ex is DllNotFoundException))
            {
                DebugLogger.Instance.Log(ex);
                if (errorMessage != null)
                {
                    MessageBox.Show(errorMessage, dllFileName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return null;
            }
            return result;
        }
    }
}
