/*
 * Turns data-access model objects into compact JSON and back through Json.NET, with one shared
 * contract resolver deciding for each object which properties are written. ToString serializes
 * through ConditionalIdOnlyResolver. GetJObject and the implicit JObject conversion parse that
 * same string again, so they see the same filtered output. The resolver leaves out properties
 * whose value is null. When an object's IsIdOnlySerialization is true, it keeps only the property
 * named by that object's IUniquelyIdentified.IdPropertyName. Parent links are set through
 * SetParent and are kept out of the JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Jalsalio.UI.MVVM.Model.DAL.Json
{
    /// <summary>
    /// <para>
    ///     Class <c>JsonDalObject</c> is a base DAL (CRUD) class for all models that are part of the DAL context.
    /// </para>
    /// <para>
    ///     Ownership is a logic that explains how a certain DAL model object are related hierarchically via parent (Linq-like) structure relationship.
    /// </para>
    /// </summary>

    public abstract class JsonDalObject : DalObject
    {
        #region Internal/protected members

        /// <summary>
        /// Every ToString call shares this resolver. Json.NET caches contracts per resolver
        /// instance, so CreateProperties builds each type's list once, and the choice for each
        /// object is made later inside the ShouldSerialize lambdas.
        /// </summary>
        private static readonly ConditionalIdOnlyResolver _idOnlyResolver = new ConditionalIdOnlyResolver();


        /// <summary>
        /// The resolver compares this name with JsonProperty.UnderlyingName to find the id-only
        /// flag on a type.
        /// </summary>
        public const string IsIdOnlySerializationPropertyName = nameof(IsIdOnlySerialization);
        /// <summary>
        /// The resolver reads the property with this name from the serialized object by reflection,
        /// to learn which property holds its id.
        /// </summary>
        public const string IdPropertyNameName = nameof(IUniquelyIdentified.IdPropertyName);

        #endregion Internal/protected members

        #region Public Properties

        public abstract string JsonEntityName { get; }

        public virtual string HierarchicalPathJson => null;

        /// <summary>
        /// JsonIgnore keeps this flag out of the output it controls.
        /// </summary>
        [JsonIgnore]
        public virtual bool IsIdOnlySerialization { get; set; }

        /// <summary>
        /// Ignored for JSON, so serializing a child never walks up into its parent.
        /// </summary>
        [JsonIgnore]
        public JsonDalObject Parent { get; protected set; }

        #endregion Public Properties

        #region Public Methods

        public virtual void SetParent(JsonDalObject obj)
        {
            Parent = obj;
        }

        /// <summary>
        /// Empty by default, so Parent stays unset unless a subclass overrides this or SetParent is
        /// called.
        /// </summary>
        public virtual void BuildParentStructure()
        {

        }

        /// <summary>
        /// With no target type, Json.NET returns its own token objects, such as a JObject for a
        /// JSON object, rather than a model instance.
        /// </summary>
        public static object FromString(string json)
        {
            return JsonConvert.DeserializeObject(json);
        }

        /// <summary>
        /// The typed result is returned as object, so callers cast it back to T.
        /// </summary>
        public static object FromString<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public override string ToString()
        {
            // No indentation. The resolver drops null-valued properties and, for id-only objects,
            // every property except the id.
            JsonSerializerSettings sett = new JsonSerializerSettings { Formatting = Formatting.None, ContractResolver = _idOnlyResolver };
            return JsonConvert.SerializeObject(this, sett);
        }

        public JObject GetJObject()
        {
            // The JObject is parsed from the filtered ToString output, so it holds only what the
            // resolver let through. The cast expects that output to be a JSON object.
            return (JObject)JsonConvert.DeserializeObject(ToString());
        }

        public static implicit operator JObject(JsonDalObject obj)
        {
            return obj.GetJObject();
        }

        #region protected

        protected JsonDalObject()
        {

        }

        #endregion protected

        #endregion Public Methods
    }

    /// <summary>
    /// <para>
    ///     Class <c>ConditionalIdOnlyResolver</c> is a resolver class that descends from <see cref="DefaultContractResolver"/>, and is used to override serialization of
    ///     entities that implement property-contraints for serialization via <see cref="JsonDalObject.IsIdOnlySerialization"/> property.
    /// </para>
    /// </summary>
    public class ConditionalIdOnlyResolver : DefaultContractResolver
    {
        #region Private Methods

        /// <summary>
        /// The property is looked up on the runtime type of obj, not on the declared type given to
        /// CreateProperties.
        /// </summary>
        private object GetPropertyValue(string propertyName, object obj)
        {
            return obj.GetType().GetProperty(propertyName).GetValue(obj);
        }

        #endregion Private Methods

        #region Protected Methods

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var props = base.CreateProperties(type, memberSerialization);

            PropertyInfo isIdOnlySerializationProp = null;

            foreach (var jsonProp in props)
            {
                // The flag is found by name among the created properties. If the type has none,
                // isIdOnlySerializationProp stays null and every non-null property is written.
                if (jsonProp.UnderlyingName == JsonDalObject.IsIdOnlySerializationPropertyName)
                {
                    isIdOnlySerializationProp = type.GetProperty(jsonProp.UnderlyingName);
                    break;
                }
            }

            foreach (var jsonProp in props)
            {
                // Each lambda runs per object at serialization time, so one cached property list
                // yields different output as an object's IsIdOnlySerialization changes.
                jsonProp.ShouldSerialize = obj =>
                {
                    if (GetPropertyValue(jsonProp.UnderlyingName, obj) != null)
                    {
                        if (isIdOnlySerializationProp != null && (bool)isIdOnlySerializationProp.GetValue(obj))
                        {
                            var t = obj.GetType();
                            // Id-only mode needs IUniquelyIdentified. Without it, serialization
                            // stops with a MemberAccessException instead of writing the full
                            // object.
                            if (!t.GetTypeInfo().ImplementedInterfaces.Contains(typeof(IUniquelyIdentified)))
                            {
                                throw new MemberAccessException($"Class {t.ToString()} does not implement {typeof(IUniquelyIdentified).FullName} interface");
                            }

                            var idPropertyName = GetPropertyValue(JsonDalObject.IdPropertyNameName, obj);

                            // If IdPropertyName returns null, control falls through to true, so
                            // every non-null property is written.
                            if (idPropertyName != null)
                            {
                                PropertyInfo idProperty = t.GetProperty((string)idPropertyName);

                                if ((bool)isIdOnlySerializationProp.GetValue(obj))
                                {
                                    // Example: IdPropertyName returns "Sn". Sn is written, and
                                    // every other property, such as Name, is skipped.
                                    return jsonProp.UnderlyingName == idProperty.Name;
                                }
                            }
                        }
                        return true;
                    }
                    return false;
                };
            }

            return props;
        }

        #endregion Protected Methods
    }
}
