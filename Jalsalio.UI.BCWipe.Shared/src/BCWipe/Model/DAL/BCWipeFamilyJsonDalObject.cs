/*
 * Base classes for the JSON data objects: a typed parent link, and a generic layer that
 * deserializes, clones and merges instances. Cloning and merging both rely on each derived class
 * copying its own fields through the three Update*From methods, value fields first and reference
 * fields second.
 */
using System.Collections.Generic;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public abstract class BCWipeFamilyJsonDalObject : JsonDalObject
    {
        /// <summary>
        /// Hides the base Parent with a typed view; the getter casts, so the base parent must be a
        /// BCWipeFamilyJsonDalObject or null.
        /// </summary>
        [JsonIgnore]
        public new BCWipeFamilyJsonDalObject Parent { get => (BCWipeFamilyJsonDalObject)base.Parent;
            protected set => base.Parent = value;
        }

        public virtual void SetParent(BCWipeFamilyJsonDalObject obj)
        {
            Parent = obj;
        }
    }

    public abstract class BCWipeFamilyJsonDalObject<T> : BCWipeFamilyJsonDalObject
        where T : class, new()
    {
        public static T FromString(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        [System.Obsolete("Method is system inner - not intended for overriding in derivatives, virtual only for virtual methods usage in it (polymorphism)")]
        public virtual T Clone()
        {
            if (!(this is T result))
                throw new System.TypeInitializationException(GetType().ToString(), null);

            var ph = new T() as BCWipeFamilyJsonDalObject<T>;
            ph.UpdateValuePublicPropertiesFrom(result);
            ph.UpdateReferencePublicPropertiesFrom(result);
            ph.BuildParentStructure();

            return ph as T;
        }

        public abstract void UpdateValuePublicPropertiesFrom(T anotherObj);
        public abstract void UpdateReferencePublicPropertiesFrom(T anotherObj);
        public abstract void UpdateMetaPublicPropertiesFrom(T anotherObj);

        public virtual bool Equal(T t1, T t2) => t1.Equals(t2);

        /// <summary>
        /// Merges two lists into new clones. Matching pairs come first, as a clone of the list1
        /// element overwritten with the list2 element's value, reference and meta properties. After
        /// them come the unmatched list1 elements, then the unmatched list2 elements. Example:
        /// list1 {A, B} and list2 {B', C} with B matching B' give [B updated from B', A, C]. An
        /// element matching several others yields one entry per match.
        /// </summary>
        public static IList<T> UpdatedConcat(IList<T> list1, IList<T> list2, System.Func<T, T, bool> equal = null)
        {
            if( list1.Count <= 0 && list2.Count <= 0)
                return new List<T>();

            if ((list1.Count > 0 && !(list1[0] is BCWipeFamilyJsonDalObject<T>)) ||
                (list2.Count > 0 && !(list2[0] is BCWipeFamilyJsonDalObject<T>)))
                throw new System.TypeInitializationException(list2[0].ToString(), null);

            var genericObject =
                list1.Count > 0 ? list1[0] as BCWipeFamilyJsonDalObject<T> : list2[0] as BCWipeFamilyJsonDalObject<T>;

            IList<T> resultList = new List<T>() ;

            // Locks list1 before list2 so both lists are held unchanged during the merge.
            lock (list1) { lock (list2)
                {
                    // Without a comparer, the first element's Equal is used, which falls back to
                    // Equals.
                    if (equal == null)
                        equal = genericObject.Equal;
                    foreach (var el1 in list1)
                        foreach (var el2 in list2)
                            if (equal(el1, el2))
                            {
                                var clone = (el1 as BCWipeFamilyJsonDalObject<T>).Clone();
                                resultList.Add(clone);
                                var sourceEl2 = (clone as BCWipeFamilyJsonDalObject<T>);
                                sourceEl2.UpdateValuePublicPropertiesFrom(el2);
                                sourceEl2.UpdateReferencePublicPropertiesFrom(el2);
                                sourceEl2.UpdateMetaPublicPropertiesFrom(el2);
                            }

                    foreach (var el1 in list1)
                        if (!Collections<T, T>.Contains(list2, el1, equal))
                            resultList.Add((el1 as BCWipeFamilyJsonDalObject<T>).Clone());

                    foreach (var el2 in list2)
                        if (!Collections<T, T>.Contains(list1, el2, equal))
                            resultList.Add((el2 as BCWipeFamilyJsonDalObject<T>).Clone());
                } }

            return resultList;
        }
    }
}
