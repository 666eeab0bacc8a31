/*
 * Not-installed error carrying an application kind. The kind-only constructor hands Undefined to
 * the base and then overwrites ApplicationType, so the property ends up holding appType.
 */
namespace Jalsalio.UI.Utils.Exceptions
{
    /// <summary>
    /// Represents errors occured due to application not being installed.
    /// </summary>
    public class NotInstalledException : InstallationException
    {
        public NotInstalledException(ApplicationType appType)
            : base(string.Format("Application {0} is not installed", appType), ApplicationType.Undefined)
        {
            this.ApplicationType = appType;
        }

        public NotInstalledException(string message, ApplicationType appType = ApplicationType.Undefined)
            : base(message, appType)
        {
            this.ApplicationType = appType;
        }
    }
}
