/*
 * View-model side of rebinding: names a flag property and raises view rebinds.
 */
namespace Jalsalio.UI.MVVM.ViewModel
{
    public interface IRebinding
    {
        string ViewRebindingPropertyName { get; }

        bool ViewRebindingProperty { get; set; }

        void RaiseViewsRebindDataContexts();
    }
}
