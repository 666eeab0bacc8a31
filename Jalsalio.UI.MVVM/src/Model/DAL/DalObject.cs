/*
 * Empty base type for data-access objects, extended by the JSON layer.
 */
namespace Jalsalio.UI.MVVM.Model.DAL
{
    public class DalObject
    {
    }
}
