/*
 * Software error with a settable application kind. Constructors without an appType leave
 * ApplicationType at its default, Undefined (0); the inner-exception constructor builds its
 * message from the kind. CommunicationException derives from this type.
 */
using System;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.Utils.Exceptions
{
    public class SoftwareException : BaseException
    {
        public ApplicationType ApplicationType { get; set; }

        public SoftwareException(string message) : base(message )
        {
        }
        
        public SoftwareException(Exception innerException, ApplicationType appType = ApplicationType.Undefined) :
            base(string.Format("Jalsalio UI {0} software exception", appType), innerException)
		{
            this.ApplicationType = appType;
        }

        public SoftwareException(string message, Exception innerException) :
			base(message, innerException)
		{
        }

        public SoftwareException(string message, ApplicationType appType)
            : base(message)
        {
            this.ApplicationType = appType;
		}
    }
}
