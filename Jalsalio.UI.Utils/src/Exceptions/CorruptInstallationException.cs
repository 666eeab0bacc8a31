/*
 * Installation-corruption error carrying an application kind. The kind-only constructor passes
 * Undefined to the base and then overwrites ApplicationType, so the property ends up holding
 * appType.
 */
namespace Jalsalio.UI.Utils.Exceptions
{
    /// <summary>
    /// Represents errors occured due to corrupt installation.
    /// </summary>
    public class CorruptInstallationException : InstallationException
    {
        public CorruptInstallationException(ApplicationType appType)
            : base(string.Format("Application {0} installation is corrupt", appType), ApplicationType.Undefined)
        {
            this.ApplicationType = appType;
        }

        public CorruptInstallationException(string message, ApplicationType appType = ApplicationType.Undefined)
            : base(message, appType)
        {
            this.ApplicationType = appType;
        }
    }
}
