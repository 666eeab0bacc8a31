/*
 * Reports which product bundle is active through a static property that is fixed to PrivacyGuard.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Utils
{
    public class Software
    {
        public enum SoftwareBundle
        {
            PrivacyGuard,
            BCWipe
        }
        /// <summary>
        /// Each read returns PrivacyGuard, so BCWipe is never produced by this property.
        /// </summary>
        public static SoftwareBundle Bundle => SoftwareBundle.PrivacyGuard;
    }
}
