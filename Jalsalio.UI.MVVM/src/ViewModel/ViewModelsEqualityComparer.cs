/*
 * Compares view models by ViewModelId alone, for hashed collections and distinct operations.
 */
using System.Collections.Generic;

namespace Jalsalio.UI.MVVM.ViewModel
{
    public class ViewModelsEqualityComparer : IEqualityComparer<IViewModel>
    {
        #region Public Methods

        public bool Equals(IViewModel x, IViewModel y)
        {
            // A null on either side gives false, even when both are null.
            return x != null && y != null && x.ViewModelId == y.ViewModelId;
        }

        public int GetHashCode(IViewModel obj)
        {
            return obj.ViewModelId.GetHashCode();
        }

        #endregion Public Methods
    }
}
