/*
 * Communication failure tagged with an application kind; the kind-only constructor builds its
 * message from the enum name, e.g. Application UtilityApp communication error.
 */
namespace Jalsalio.UI.Utils.Exceptions
{
    public class CommunicationException : SoftwareException
    {
        public CommunicationException(ApplicationType appType)
            : base(string.Format("Application {0} communication error", appType))
        {
            this.ApplicationType = appType;
        }

        public CommunicationException(string message, ApplicationType appType = ApplicationType.Undefined)
            : base(message, appType)
        {
        }
    }
}
