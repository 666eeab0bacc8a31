/*
 * Exposes the active SoftwareBundle, fixed to PrivacyGuard, and the RESTOREORIGINAL command-line
 * argument name as static members.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Utils
{
	public class PrivacyGuardSoftware
	{

		public static SoftwareBundle Bundle => SoftwareBundle.PrivacyGuard;

		public enum SoftwareBundle
		{
			PrivacyGuard,
			BCWipe
		}

		public class CommandLine
		{
			public static string ArgRestoreOriginal => "RESTOREORIGINAL"; 
		}
	}

}
