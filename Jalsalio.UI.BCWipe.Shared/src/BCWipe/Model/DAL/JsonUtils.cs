/*
 * Holds the "on" and "off" string values used in JSON.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
	public class JsonUtils
	{
		public const string JsonValueOn = "on";
		public const string JsonValueOff = "off";
	}
}
