/*
 * Contract for an object that exposes a collection of BCWipeJsonDalObject items and has an Add
 * method taking one such item.
 */
using System.Collections.Generic;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;

// ReSharper disable once CheckNamespace
namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces
{
    public interface ICollectionContaining
    {
        ICollection<BCWipeJsonDalObject> Collection { get; }
        void Add(BCWipeJsonDalObject item);
    }
}
