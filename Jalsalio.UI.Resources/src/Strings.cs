/*
 * Holds constant strings for the product web pages and a support email link.
 */
namespace Jalsalio.UI.Resources
{
    public class Strings
    {
        public const string WebPageJalsalio = "http://www.vendor-site.example";
        public const string WebPageFeedback = "https://helpdesk.example/support/tickets/new";
        public const string EmailJalsalioSupport = "mailto:support@vendor-site.example";
    }
}
