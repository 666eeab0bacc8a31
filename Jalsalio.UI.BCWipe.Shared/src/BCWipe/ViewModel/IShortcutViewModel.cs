/*
 * Requires a shortcut view model to expose a settable Icon, of type Enums.Icon, and a settable
 * Name string.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public interface IShortcutViewModel
    {
        #region Properties

        Enums.Icon Icon { get; set; }
        
        string Name { get; set; }
        #endregion
        
    }
}
