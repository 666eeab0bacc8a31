/*
 * Action is one action entry of a group element, read from and written to JSON. The typed Type
 * property is a view over the raw actionType string held in JsonType. The Update*From methods
 * merge another Action into this one: the value step copies the type and button name, and the
 * reference step rebuilds the comment list and replaces the function. BuildParentStructure links
 * the Function child to this action. GetPath needs the parent group element that the element's
 * BuildParentStructure assigns, and it extends that element's path with a bare copy that carries
 * only the type.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;

    public class Action : BCWipeFamilyJsonDalObject<Action>
    {
        #region Json Properties

        [JsonProperty(PropertyName = "comment")]
        public IList<string> Comment { get; set; }

        [JsonIgnore]
        public ActionType Type
        {
            get
            {
                // Any string outside the six constants reads back as Off, including the initial
                // empty JsonType and null. A Type of Off therefore does not prove that the JSON
                // said "off".
                switch (JsonType)
                {
                    case JsonTypeOff:
                        return ActionType.Off;
                    case JsonTypeOn:
                        return ActionType.On;
                    case JsonTypePerform:
                        return ActionType.Perform;
                    case JsonTypeWipe:
                        return ActionType.Wipe;
                    case JsonTypeProcess:
                        return ActionType.Process;
                    case JsonTypeService:
                        return ActionType.Service;
                    default:
                        return ActionType.Off;
                }
            }
            set
            {
                // An ActionType value outside the six listed cases stores null rather than the
                // empty-string default. That null also reads back as Off.
                switch (value)
                {
                    case ActionType.Off:
                        JsonType = JsonTypeOff;
                        break;
                    case ActionType.On:
                        JsonType = JsonTypeOn;
                        break;
                    case ActionType.Perform:
                        JsonType = JsonTypePerform;
                        break;
                    case ActionType.Wipe:
                        JsonType = JsonTypeWipe;
                        break;
                    case ActionType.Process:
                        JsonType = JsonTypeProcess;
                        break;
                    case ActionType.Service:
                        JsonType = JsonTypeService;
                        break;
                    default:
                        JsonType = null;
                        break;
                }
            }
        }

        [JsonProperty(PropertyName = "procedure")]
        [Obsolete]
        public string Procedure { get; set; }

        [JsonProperty(PropertyName = "function")]
        public Function Function { get; set; }

        [JsonProperty(PropertyName = "buttonName")]
        public string ButtonName { get; set; }


        [JsonIgnore]
        public override string HierarchicalPathJson => GetPath().ToString();

        [JsonIgnore]
        public override string JsonEntityName => "action";
        
        #endregion

        #region JSON property hack

        /// <summary>
        /// Starts as an empty string, so a fresh Action reports Type Off until a type is set or
        /// JSON is loaded.
        /// </summary>
        [JsonProperty(PropertyName = "actionType")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonType { get; set; } = string.Empty;

        #endregion

        public Action()
        {}

        #region JSON Serialization

        public override void UpdateMetaPublicPropertiesFrom(Action anotherObj)
        {}

        public override void UpdateReferencePublicPropertiesFrom(Action anotherObj)
        {
            // A source without a comment list leaves this action's comments untouched. Otherwise
            // the existing list is cleared and refilled in place, so other holders of the same
            // list instance see the new contents.
            if (anotherObj.Comment != null)
            {
                if (Comment != null)
                {
                    Comment.Clear();
                }
                else
                {
                    Comment = new List<string>();
                }
                foreach (var comment in anotherObj.Comment)
                {
                    Comment.Add(comment);
                }
            }
            // Assigned whether or not the source has a function. A source with no function clears
            // this one. Otherwise this action gets the source's Clone result instead of the
            // source's own instance.
            Function = anotherObj.Function?.Clone();
        }

        public override void UpdateValuePublicPropertiesFrom(Action anotherObj)
        {
            // The raw string is copied as is, null or unrecognised values included, so the
            // source's Type mapping carries over exactly.
            JsonType = anotherObj.JsonType;
            ButtonName = anotherObj.ButtonName;
        }

        public override void BuildParentStructure()
        {
            base.BuildParentStructure();
            if (Function != null)
            {
                // The function gets this action as its parent before its own BuildParentStructure
                // runs.
                Function.SetParent(this);
                Function.BuildParentStructure();
            }
        }

        #endregion

        /// <exception cref="InvalidOperationException">The parent object is not a <see cref="GroupElement"/>.</exception>
        public HierachicalPath GetPath()
        {
            // Parent is only a GroupElement after GroupElement.BuildParentStructure has run over
            // its actions. Until then this throws.
            var groupElement = Parent as GroupElement;
            if (groupElement == null)
            {
                throw new InvalidOperationException("Action parent object is not a group element");
            }

            // Gives a path that already holds the category, group and element levels, each
            // carrying only its Id.
            var path = groupElement.GetHierarchicalPath();
            // We need to add the **copy** of ourselves to the path, otherwise our parent object would be modified!!!
            path.Action = new Action { Type = Type };
            return path;
        }

        #region Json type definitions

        /// <summary>
        /// The switches compare these strings ordinally, so "Wipe" or "OFF" in the JSON fall
        /// through to the default cases.
        /// </summary>
        private const string JsonTypeOff = "off";
        private const string JsonTypeOn = "on";
        private const string JsonTypePerform = "perform";
        private const string JsonTypeService = "service";
        private const string JsonTypeWipe = "wipe";
        private const string JsonTypeProcess = "process";

        #endregion
    }
}
