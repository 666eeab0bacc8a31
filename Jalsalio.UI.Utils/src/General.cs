/*
 * Holds the fixed AppUserModelID string for the UI.
 */
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows;

namespace Jalsalio.UI.Utils
{
	public class General
	{
        public const string AppUserModelID = "Jalsalio.UI";
 	}
}
