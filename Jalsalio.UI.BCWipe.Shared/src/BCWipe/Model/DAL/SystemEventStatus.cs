/*
 * Statuses of a system event; Undefined is the enum's default value.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
	public enum SystemEventStatus
	{
		Undefined,
		Error,
		StopMessage,
		Details
	}
}
