/*
 * Kinds of wiping scheme events; Undefined is the enum's default value.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
	public enum WipingSchemeEventType
	{
		Undefined,
		GetAllSchemes,
		AddScheme,
		DeleteScheme
	}
}
