/*
 * Obsolete contract for a view that rebuilds its data contexts, keyed by a property name.
 */
using System;

namespace Jalsalio.UI.MVVM.View
{
    [Obsolete("Existing for backward compatibility only, avoid usage where possible")]
    public interface IDataContextsRebindable
    {
        string RebindingPropertyName { get; }

        void RebindDataContexts();
    }
}
