/*
 * Installation error with a settable application kind that defaults to Undefined; the kind-only
 * constructor puts the enum name into its message. The corrupt and not-installed variants derive
 * from it.
 */
namespace Jalsalio.UI.Utils.Exceptions
{
    public class InstallationException : BaseException
    {
        public ApplicationType ApplicationType { get; set; }

        public InstallationException(ApplicationType appType)
            : base(string.Format("Application {0} installation error", appType))
        {
            this.ApplicationType = appType;
        }

        public InstallationException(string message, ApplicationType appType = ApplicationType.Undefined)
            : base(message)
        {
            this.ApplicationType = appType;
        }
    }
}
