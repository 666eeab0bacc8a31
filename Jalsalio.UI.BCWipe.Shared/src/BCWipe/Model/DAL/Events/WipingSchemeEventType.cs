/*
 * Typed kind of a WipingSchemeEvent; Undefined covers unrecognised JSON type strings.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events
{
    public enum WipingSchemeEventType
    {
        Undefined,

        GetAllSchemes,

        AddScheme,

        DeleteScheme
    }
}
