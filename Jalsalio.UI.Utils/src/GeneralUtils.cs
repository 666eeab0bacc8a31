/*
 * Shared helpers: a constant, a setter for the calling thread's UI culture, and do-nothing
 * delegates to pass where a callback is required.
 */
using System;
using System.Globalization;
using System.Threading;

namespace Jalsalio.UI.Utils
{
	public class GeneralUtils
	{
    /// <summary>
    /// Evaluates to 100001.
    /// </summary>
    public const int EntryValueLast = 1 + 100000;

		[Obsolete("Use Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture() instead")]
		public static void SetCurrentThreadUICulture(CultureInfo cultureInfo = null) 
		{
			// Null, the default, falls back to the invariant culture; only the current thread's UI
			// culture changes.
			if (cultureInfo == null) {
				cultureInfo = CultureInfo.InvariantCulture;
			}
			Thread.CurrentThread.CurrentUICulture = cultureInfo;
		}

    public static readonly Action EmptyFunction = () => { };
		public static readonly Action<object> EmptyFunction1Arg = (argument) => { };
    public static readonly Action<object, object> EmptyFunction2Arg = (argument1, argument2) => { };
	}
}
