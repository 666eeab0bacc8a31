/*
 * Sets the calling thread's UI culture, falling back to the invariant culture, and holds two
 * shared integer constants.
 */
using System.Threading;
using System.Globalization;

namespace Jalsalio.UI.Utils
{
	public class CommonUtils
	{
		public static void SetCurrentThreadUICulture(CultureInfo cultureInfo = null)
		{
			// A null argument, including the default, selects the invariant culture. Only the
			// current thread is affected.
			if (cultureInfo == null)
			{
				cultureInfo = CultureInfo.InvariantCulture;
			}
			Thread.CurrentThread.CurrentUICulture = cultureInfo;
		}

		public const int ElevationRequestTimeoutMs = 3000;
		public const int EntryValueLast = 100001;
	}
}
