/*
 * Copies text to the WPF clipboard. If SetText throws a COMException, it falls back to
 * SetDataObject with the same text.
 */
using Jalsalio.UI.Windows.Diagnostics;
using System.Runtime.InteropServices;

namespace Jalsalio.UI.WPF
{
	public static class Clipboard
	{
		public static void Copy(string text)
		{
			COMException exception = null;
			DebugLogger.Instance.Try(() =>
			{
				System.Windows.Clipboard.SetText(text);
			},
			(COMException cex) => 
			{
				// This exception is set before the fallback and cleared only after the fallback
				// succeeds, so it is rethrown only when the fallback fails too.
				exception = new COMException($"Failed to set clipboard data object after setting text '{text}' previously failed", cex);
				System.Windows.Clipboard.SetDataObject(text);
				exception = null;
				return true;
			});
			if (exception != null) throw exception;
		}
	} // class Clipboard
} // namespace Jalsalio.UI.WPF
