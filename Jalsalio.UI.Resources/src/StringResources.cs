/*
 * Holds fixed web, feedback and support-mail targets as constants, which are copied into calling
 * assemblies at compile time.
 */
namespace Jalsalio.UI.Resources
{
    public class StringResources
    {
        public const string WebPageJalsalio = "http://www.vendor.example";
        public const string WebPageFeedback = "https://helpdesk.vendor.example/support/tickets/new";
        public const string EmailJalsalioSupport = "mailto:support@vendor.example";
    }
}
