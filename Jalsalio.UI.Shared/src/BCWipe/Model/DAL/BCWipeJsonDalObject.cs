/*
 * Base classes for JSON data objects that hold a typed parent link and, in the generic form, can
 * clone themselves and merge two lists. Subclasses supply three copy methods, for value, reference
 * and meta properties. Clone uses the first two on a new instance. UpdatedConcat uses all three to
 * lay the second list's data over clones of matching items.
 */
using System;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jalsalio.UI.Shared.BCWipe.Model.DAL
{
    /// <summary> Representation of DAL object - used from the business logic, contains own data, can represent external logical entities (entry besides to the one from UI or a DB implementations) </summary>
    public abstract class BCWipeJsonDalObject : JsonDalObject
    {
        /// <summary>
        /// Typed view of the base Parent. The getter casts, so a base parent of another type throws
        /// InvalidCastException.
        /// </summary>
        [JsonIgnore] public new BCWipeJsonDalObject Parent { get { return (BCWipeJsonDalObject)base.Parent; } private set { base.Parent = value; } }

        /// <summary>
        /// Rebuilds the parent structure after the base sets the parent, so subclass overrides run
        /// on every reparenting.
        /// </summary>
        public virtual void SetParent(BCWipeJsonDalObject obj)
        {
            base.SetParent(obj);
            BuildParentStructure();
        }

        /// <summary>
        /// Declared new virtual, so subclass overrides run when called through this class, as
        /// SetParent and Clone do, but not through a plain JsonDalObject reference.
        /// </summary>
        public virtual new void BuildParentStructure()
        {
            base.BuildParentStructure();
        }
    }

    /// <summary> Representation of simple DAL entity and it's list support with easy cloning and updating ability </summary>
    public abstract class BCWipeJsonDalObject<T> : BCWipeJsonDalObject where T : class, new()
    {
        #region Cloning
        public abstract void UpdateValuePublicPropertiesFrom(T anotherObj);
        public abstract void UpdateReferencePublicPropertiesFrom(T anotherObj);
        public abstract void UpdateMetaPublicPropertiesFrom(T anotherObj);

        public static T FromString(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Stops at the first element where equals(t, element) is true; an empty list gives false.
        /// </summary>
        static bool Contains(IList<T> listT, T t, Func<T, T, bool> equals)
        {
            foreach (T tt in listT)
            {
                if (equals(t, tt))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Concatenating
        // Concats list with new values, also updates values in the list, if any corresponding value in another list is met
        public static IList<T> UpdatedConcat(IList<T> list1, IList<T> list2, Func<T, T, bool> equals)
        {
            // Only the first element of each non-empty list is type-checked; the casts below rely
            // on it.
            if ((list1.Count > 0 && !(list1[0] is BCWipeJsonDalObject<T>)) || (list2.Count > 0 && !(list2[0] is BCWipeJsonDalObject<T>))) throw new TypeInitializationException(list2[0].ToString(), null);
            
            IList<T> concatList = new List<T>();
            // Both lists stay locked, list1 then list2, for the whole merge.
            lock (list1)
            {
                lock (list2)
                {
                    // Example, with equals comparing a key: [A1, B1] and [B2, C2] give [B1 clone
                    // updated from B2, A1 clone, C2 clone]. Matches come first, then list1-only
                    // items, then list2-only items. An item with several matches adds one entry
                    // per match.
                    foreach (T item1 in list1)
                    {
                        foreach (T item2 in list2)
                        {
                            if (equals(item1, item2))
                            {
                                T newItem = (item1 as BCWipeJsonDalObject<T>).Clone();
                                concatList.Add(newItem);

                                BCWipeJsonDalObject<T> newItemDalObject = (newItem as BCWipeJsonDalObject<T>);
                                newItemDalObject.UpdateValuePublicPropertiesFrom(item2);
                                newItemDalObject.UpdateReferencePublicPropertiesFrom(item2);
                                newItemDalObject.UpdateMetaPublicPropertiesFrom(item2);
                                }
                        }
                    }
                    foreach (T item1 in list1)
                    {
                        if (!Contains(list2, item1, equals))
                        {
                            concatList.Add((item1 as BCWipeJsonDalObject<T>).Clone());
                        }
                    }
                    foreach (T item2 in list2)
                    {
                        if (!Contains(list1, item2, equals))
                        {
                            concatList.Add((item2 as BCWipeJsonDalObject<T>).Clone());
                        }
                    }
                }
            }
            return concatList;
        }
        #endregion

        #region Override functions
        /// <summary>
        /// Builds a new T via new(), copies value and reference properties but not meta ones, then
        /// rebuilds its parent structure.
        /// </summary>
        [Obsolete("Method is system inner - not intended for overriding in derivatives, virtual only for virtual methods usage in it (polymorphism)")]
        public virtual new T Clone()
        {
            T t = this as T;
            if (t == null)
            {
                throw new TypeInitializationException(GetType().ToString(), null);
            }

            BCWipeJsonDalObject<T> o = new T() as BCWipeJsonDalObject<T>;
            
            o.UpdateValuePublicPropertiesFrom(t);
            o.UpdateReferencePublicPropertiesFrom(t);
            o.BuildParentStructure();
            
            return o as T;
        }
        #endregion
    }
}
