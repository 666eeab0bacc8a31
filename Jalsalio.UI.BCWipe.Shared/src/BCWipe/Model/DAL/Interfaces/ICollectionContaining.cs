using System.Collections.Generic;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces
{
    /// <summary>
    /// An interface of the object which might contain JsonDalObject collection.
    /// </summary>
    public interface ICollectionContaining
    {
        /// <summary>
        /// Child DAL objects held by the owner, exposed under the base type.
        /// </summary>
        System.Collections.Generic.ICollection<Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.BCWipeFamilyJsonDalObject> Collection { get; }


        /// <summary>
        /// Adds a child. Implementations may reject item types they do not hold.
        /// </summary>
        void Add(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.BCWipeFamilyJsonDalObject item);
    }
}
