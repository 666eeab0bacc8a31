using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    /// <summary>
    /// <para>
    /// A data structure for bidirectional serialization of a JSON object to or from a string,
    /// hierarchical objects relations support
    /// and a series of helpful methods for the data structure itself or for the data structure collections.
    /// </para>
    /// <para>
    /// Developing background:
    /// reluctantly takes over some virtual methods declarations overrides from <c>JsonDalObject</c>
    /// while the rest ones is replaced by a generic based using approach by the derivatives.
    /// not suitable for code generalization without the application of the derivatives.
    /// </para>
    /// </summary>
    /// <typeparam name="T">A generic derivative, used to reject unintentional inheritance other than the direct one.
    /// Also prevents collisions that would occur if multiple levels class hierarchies declared the point methods.
    /// Note the <c>class</c> constraint - it allows comparison by default Equals method override.</typeparam>
    public abstract class BCWipeJsonDalObject<T> : BCWipeFamilyJsonDalObject where T : class, new()
    {
        /// <summary>
        /// Force deserialize string data structure.
        /// Deserializing does not update the current instance but retrieves a new one.
        /// </summary>
        /// <param name="json">string to parse</param>
        /// <returns>a parsed structure</returns>
        public static new T FromString(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        #region Utility Methods

        /// <summary>
        /// Clones itself and initializes hierarchy for all descendants.
        /// </summary>
        [Obsolete("Method is system inner - not intended for overriding in derivatives, virtual only for virtual methods usage in it (polymorphism)")]
        public new virtual T Clone()
        {
            // This holds only when the derived class passes itself as T, which is the inheritance
            // pattern the type parameter is meant to enforce.
            if (this is T t)
            {
                // Value properties are copied before reference properties, and parent links are
                // rebuilt last so that they point into the copy rather than the source.
                var genericCopy = new T() as BCWipeJsonDalObject<T>;
                genericCopy.UpdateValuePublicPropertiesFrom(t);
                genericCopy.UpdateReferencePublicPropertiesFrom(t);
                genericCopy.BuildParentStructure();

                return genericCopy as T;
            }
            else
                throw new TypeInitializationException((this.GetType()).ToString(), null);
        }

        /// <summary>
        /// Compare built-in x and y object for Equality.
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns>true if objects are equal, otherwise false</returns>
        public virtual bool Equal(T t1, T t2)
        {
            // Without an Equals override on T this compares references, so a deserialized copy
            // would never match its original.
            return t1.Equals(t2);
        }

        /// <summary>
        /// Concat two lists with items replacements. If lists has same items
        /// (they are resolved via equal method param or the built-in Equal method), item in output list takes values from list2 item. 
        /// </summary>
        /// <param name="list1"></param>
        /// <param name="list2"></param>
        /// <param name="equal">x, y pair method equality evaluator. Built-in method used by default.</param>
        /// <returns>cloned and updated collection</returns>
        public static IList<T> UpdatedConcat(IList<T> list1, IList<T> list2, Func<T, T, bool> equal = null)
        {
            //-----------------------------------------
            //Concat 2 lists version (items replacements (new items addition))
            //-----------------------------------------
            if (list1.Count <= 0 && list2.Count <= 0)
                return new List<T>();

            // Only the first item of each list is type-checked. When list1 fails and list2 is
            // empty, reading list2[0] for the message throws ArgumentOutOfRangeException instead.
            if ((list1.Count > 0 && list1[0] is not BCWipeJsonDalObject<T>) || (list2.Count > 0 && list2[0] is not BCWipeJsonDalObject<T>))
                throw new TypeInitializationException((list2[0]).ToString(), null);

            // The first available item supplies the default Equal method when no comparer is
            // given.
            var coreElement = list1.Count > 0 ? list1[0] as BCWipeJsonDalObject<T> : list2[0] as BCWipeJsonDalObject<T>;
            var output = new List<T>() as IList<T>;

            // Locks list1 and then list2, so callers that lock the same pair in the opposite order
            // can deadlock.
            lock (list1)
                lock (list2)
                {
                    equal ??= coreElement.Equal;

                    // Every matching pair produces one output item. For example, if one item in
                    // list1 matches two items in list2, two merged copies are added.
                    foreach (T item1 in list1)
                        foreach (T item2 in list2)
                            if (equal(item1, item2))
                            {
                                // The list1 item is cloned and then overwritten with list2's
                                // value, reference and meta properties, so list2 wins on shared
                                // fields.
                                var copyItem = (item1 as BCWipeJsonDalObject<T>).Clone();
                                output.Add(copyItem);

                                // add attributes (update comparison) for same items in both sharing collections
                                var cAttrValued = copyItem as BCWipeJsonDalObject<T>;
                                cAttrValued.UpdateValuePublicPropertiesFrom(item2); // value public data part attrs
                                cAttrValued.UpdateReferencePublicPropertiesFrom(item2); // reference public objects
                                cAttrValued.UpdateMetaPublicPropertiesFrom(item2); // meta public data part attrs
                            }

                    // not containing items use
                    foreach (T item in list1)
                        if (!Collections<T, T>.Contains(list2, item, equal))
                            output.Add((item as BCWipeJsonDalObject<T>).Clone());

                    // Unmatched items from both lists are cloned. With list1 {A, B} and list2 {B',
                    // C}, where B equals B', the output is B merged with B', then A, then C.
                    foreach (var item in list2)
                        if (!Collections<T, T>.Contains(list1, item, equal))
                            output.Add((item as BCWipeJsonDalObject<T>).Clone());
                }

            return output;
        }
        #endregion

        #region abstract virtual methods declarations overrides for generic references
        /// <summary>
        /// Updates value public data properties from another instance values.
        /// </summary>
        /// <param name="anotherObj">another instance</param>
        public abstract void UpdateValuePublicPropertiesFrom(T anotherObj);

        /// <summary>
        /// <para>
        /// Copy all reference properties from another object and set parental references correctly to the current instance.
        /// Take care especially for properties with collections, being array(compound, multiple values) by definition.
        /// </para>
        /// <para>
        /// Note that the method is not intended to serve for the hierarchy updates only, e.g. like implicit parenting.
        /// Especially do not use the method for non-JSON wipe-oriented additions, i.e. by <c>UserEvent</c>.
        /// </para>
        /// </summary>
        /// <param name="anotherObj">another instance</param>
        public abstract void UpdateReferencePublicPropertiesFrom(T anotherObj);

        /// <summary>
        /// Updates meta public data properties from another instance ones.
        /// </summary>
        /// <param name="anotherObj">another instance</param>
        public abstract void UpdateMetaPublicPropertiesFrom(T anotherObj);
        #endregion
    }
}
