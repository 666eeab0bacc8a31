/*
 * Signals a licensing failure for an application type, using either a message naming the type or a
 * caller's own message.
 */
namespace Jalsalio.UI.Utils.Exceptions
{
    public class LicensingException : SoftwareException
    {
        public LicensingException(ApplicationType appType)
            : base(string.Format("Application {0} licensing error", appType))
        {
            this.ApplicationType = appType;
        }

        /// <summary>
        /// If no type is given, ApplicationType.Undefined goes to the base.
        /// </summary>
        public LicensingException(string message, ApplicationType appType = ApplicationType.Undefined)
            : base(message, appType)
        {
        }
    }
}
