/*
 * GroupElement is a single setting inside a group: its JSON state strings, radio-button choice,
 * actions, radio buttons, recommended and full-privacy values, enabled flag and optional
 * dependency. The three tristate properties State, RecommendedState and FullPrivacyState map "on"
 * and "off" from JsonUtils to true and false and everything else to null. Merging copies non-null
 * values, joins actions by type and radio buttons by Id, and merges or clones the recommendation
 * objects. DependentOn and GetHierarchicalPath both rely on the parent chain that
 * BuildParentStructure sets up, and Equals compares only the state and the radio-button choice.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using System;
    using System.Collections.Generic;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
    using Jalsalio.UI.Windows.Diagnostics;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using static Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL.JsonUtils;

    public class GroupElement : 
        BCWipeFamilyJsonDalObject<GroupElement>,
        IEquatable<GroupElement>
    {
        #region Json Properties

        [JsonProperty(PropertyName = "elementId")]
        public string Id { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "elementName")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "descriptions")]
        public IList<string> Descriptions { get; set; }

        /// <summary>
        /// Raw JSON text; the State property below is the typed view over it.
        /// </summary>
        [JsonProperty(PropertyName = "state")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonState { get; set; }

        [JsonProperty(PropertyName = "recommendedState")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonRecommendedState { get; set; }

        [JsonProperty(PropertyName = "fullPrivacyState")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonFullPrivacyState { get; set; }


        [JsonIgnore]
        public bool? State
        {
            get
            {
                // Only the exact strings "on" and "off" give a value: "on" reads as true, "off" as
                // false. Null, the empty string and "On" all read as null.
                if (JsonState == JsonValueOn || JsonState == JsonValueOff)
                {
                    return JsonState == JsonValueOn;
                }
                return null;
            }
            set
            {
                // Null writes an empty string, not null. Because the value merge uses ??, that
                // empty string still overwrites a target's state when merged, where a null would
                // not.
                JsonState = value.HasValue ? value.Value ? JsonValueOn : JsonValueOff : string.Empty;
            }
        }

        private string _radioButton;

        [JsonProperty(PropertyName = "radioButton")]
        public string RadioButton
        {
            get { return _radioButton; }
            set
            {
                _radioButton = value;
            }
        }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }

        [JsonProperty(PropertyName = "actions")]
        public IList<Action> Actions { get; set; }

        [JsonProperty(PropertyName = "radioButtons")]
        public IList<RadioButton> RadioButtons { get; set; }

        [JsonProperty(PropertyName = "recommended")]
        public UserInputValues Recommended { get; set; }

        [JsonProperty(PropertyName = "fullPrivacy")]
        public UserInputValues FullPrivacy { get; set; }

        [JsonIgnore]
        public bool? RecommendedState
        {
            get
            {
                if (JsonRecommendedState == JsonValueOn || JsonRecommendedState == JsonValueOff)
                {
                    return JsonRecommendedState == JsonValueOn;
                }
                return null;
            }
            set
            {
                JsonRecommendedState = value.HasValue ? value.Value ? JsonValueOn : JsonValueOff : string.Empty;
            }
        }

        [JsonIgnore]
        public bool? FullPrivacyState
        {
            get
            {
                if (JsonFullPrivacyState == JsonValueOn || JsonFullPrivacyState == JsonValueOff)
                {
                    return JsonFullPrivacyState == JsonValueOn;
                }
                return null;
            }
            set
            {
                JsonFullPrivacyState = value.HasValue ? value.Value ? JsonValueOn : JsonValueOff : string.Empty;
            }
        }

        /// <summary>
        /// Null means the enabled flag is not specified. Group inclusion checks skip elements whose
        /// counterpart has Enabled false.
        /// </summary>
        [JsonProperty(PropertyName = "enabled")]
        public bool? Enabled { get; set; } = null;

        [JsonProperty(PropertyName = "getEnabled")]
        public GetEnabled GetEnabled { get; set; }

        [JsonProperty(PropertyName = "link")]
        public Link Link { get; set; }
        #endregion

        [JsonIgnore]
        public GroupElement DependentOn
        {
            get
            {
                // Without a dependency there is nothing to look up.
                if (GetEnabled == null || GetEnabled.Element == null)
                {
                    return null;
                }
                // Climbs element to group to category to PrivacyState. The whole chain must have
                // been parented by BuildParentStructure, or pgState is null and the loop below
                // throws.
                var pgState = ((Parent as Group)?.Parent as Category)?.Parent as PrivacyState;
                var toFind = GetEnabled.Element.Id;
                // First pass: exact Id match across all categories, groups and elements in list
                // order, and the first hit is returned.
                foreach (var category in pgState.Categories)
                {
                    foreach (var group in category.Groups)
                    {
                        foreach (var e in group.Elements)
                        {
                            if (e.Id == toFind)
                            {
                                return e;
                            }
                        }
                    }
                }
                // Second pass keeps only the text after the last "->" and searches again. For
                // example, "browsers->cookies" becomes "cookies".
                toFind = toFind.Substring(toFind.LastIndexOf("->") + 2);
                foreach (var category in pgState.Categories)
                {
                    foreach (var group in category.Groups)
                    {
                        foreach (var e in group.Elements)
                        {
                            if (e.Id == toFind)
                            {
                                return e;
                            }
                        }
                    }
                }
                // Null when neither pass finds a match.
                return null;
            }
        }

        [JsonIgnore]
        public override string HierarchicalPathJson => GetHierarchicalPath().ToString();

        /// <summary>
        /// True when either the recommended values object or the recommended on/off state is
        /// present.
        /// </summary>
        [JsonIgnore]
        public bool HasRecommendations => Recommended != null || RecommendedState != null;

        [JsonIgnore]
        public override string JsonEntityName => "element";

        /// <summary>
        /// A single instance created once and shared by every reader of Default.
        /// </summary>
        public static GroupElement Default { get; } = new GroupElement();

        public const string IdNotifications = "notifications";

        public GroupElement()
        {}

        /// <summary>
        /// Copies only State and RadioButton, the two values Equals compares. A state that is
        /// neither "on" nor "off" arrives as an empty JsonState.
        /// </summary>
        public GroupElement(GroupElement element)
        {
            State = element.State;
            RadioButton = element.RadioButton;
        }
        

        #region JSON Serialization

        public override void UpdateMetaPublicPropertiesFrom(GroupElement anotherObj)
        {}

        public override void UpdateReferencePublicPropertiesFrom(GroupElement anotherObj)
        {
            // The lists are made non-null first so UpdatedConcat always has a target. Actions are
            // matched by raw JsonType, so two actions of the same type count as one entry.
            if (Actions == null)
            {
                Actions = new List<Action>();
            }
            if (anotherObj.Actions != null)
            {
                Actions = BCWipeFamilyJsonDalObject<Action>.UpdatedConcat(Actions, anotherObj.Actions, (obj1, obj2) => obj1.JsonType == obj2.JsonType);
            }
            if (RadioButtons == null)
            {
                RadioButtons = new List<RadioButton>();
            }
            if (anotherObj.RadioButtons != null)
            {
                // Radio buttons are matched by Id.
                RadioButtons = BCWipeFamilyJsonDalObject<RadioButton>.UpdatedConcat(RadioButtons, anotherObj.RadioButtons, (obj1, obj2) => obj1.Id == obj2.Id);
            }

            if (anotherObj.Recommended != null)
            {
                // An existing Recommended object receives only the source's value properties. When
                // there is none, the source's Clone result is stored instead.
                if (Recommended != null)
                {
                    Recommended.UpdateValuePublicPropertiesFrom(anotherObj.Recommended);
                }
                else
                {
                    Recommended = anotherObj.Recommended.Clone();
                }
            }

            if (anotherObj.FullPrivacy != null)
            {
                // FullPrivacy is handled the same way as Recommended.
                if (FullPrivacy != null)
                {
                    FullPrivacy.UpdateValuePublicPropertiesFrom(anotherObj.FullPrivacy);
                }
                else
                {
                    FullPrivacy = anotherObj.FullPrivacy.Clone();
                }
            }

            // A null in the source keeps the current dependency. Otherwise the source's instance
            // is shared.
            GetEnabled = anotherObj.GetEnabled ?? GetEnabled;

            if (anotherObj.Link != null)
            {
                // Link is replaced only by a clone of a non-null source link.
                Link = anotherObj.Link.Clone();
            }
        }

        public override void UpdateValuePublicPropertiesFrom(GroupElement anotherObj)
        {
            // Every member uses ??, so a merge can overwrite values but never clear them. For
            // example, a source Enabled of false overrides true, while a null keeps it.
            Comment = anotherObj.Comment ?? Comment;
            Description = anotherObj.Description ?? Description;
            Descriptions = anotherObj.Descriptions ?? Descriptions;
            Id = anotherObj.Id ?? Id;
            Name = anotherObj.Name ?? Name;
            RadioButton = anotherObj.RadioButton ?? RadioButton;
            Enabled = anotherObj.Enabled ?? Enabled;
            JsonState = anotherObj.JsonState ?? JsonState;
            JsonRecommendedState = anotherObj.JsonRecommendedState ?? JsonRecommendedState;
            JsonFullPrivacyState = anotherObj.JsonFullPrivacyState ?? JsonFullPrivacyState;
        }

        public override void BuildParentStructure()
        {
            base.BuildParentStructure();
            if (Actions != null)
            {
                // Only actions get this element as parent here. Action.BuildParentStructure is not
                // called, so the Function under each action is not parented by this method.
                foreach (var action in Actions)
                {
                    action.SetParent(this);
                }
            }
        }
        #endregion

        /// <exception cref="InvalidOperationException">The parent object is not a <see cref="Group"/>.</exception>
        public HierachicalPath GetHierarchicalPath()
        {
            // Parent is only a Group after Group.BuildParentStructure has run. Otherwise this
            // throws.
            var group = Parent as Group;
            if (group == null)
            {
                throw new InvalidOperationException($"Group element parent object is not a group");
            }

            var path = group.GetPath();
            // The path's element is a new object carrying only Id. Action.GetPath later attaches
            // its action copy to this object.
            path.Element = new GroupElement { Id = Id };
            return path;
        }

        public bool Equals(GroupElement other)
        {
            // Compares only the nullable State and the RadioButton string (ordinal). For example,
            // JsonState values of "" and null both give a State of null and count as equal. The
            // name, the enabled flag and the actions are ignored, and a null other throws.
            if (!State.Equals(other.State) || RadioButton != other.RadioButton)
            {
                DebugLogger.Instance.Log($"Element state or radio button not equal to compared one. Element id: {Id}", (int) DebugLogger.LogLevel.EventLogLevelLocalDebug);
                return false;
            }
            return true;
        }
    }
}
