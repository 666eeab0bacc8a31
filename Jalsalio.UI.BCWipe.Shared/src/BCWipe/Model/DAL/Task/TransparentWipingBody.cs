/*
 * Holds the transparent wiping settings serialized under "bodyTW": enable, pause and tray-icon
 * flags, a wipe level and five optional file lists. The wipe level is stored in JSON as one of
 * five fixed strings and mapped to and from the WipeLevel enum, and unknown values fall back to
 * All in both directions. Each file list is normalized whenever it is assigned. Deep copies of the
 * lists are made only in the reference copy step, and SetParent passes this body down to every
 * list that is present.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.Properties;
using Jalsalio.UI.MVVM.Extensions;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    public class TransparentWipingBody : BCWipeJsonDalObject<TransparentWipingBody>
    {
        /// <summary>
        /// These are the JSON strings for the wipe levels. The getter and the setter of WipeLevel
        /// must both list the same five, or a round trip loses the level.
        /// </summary>
        public const string JsonWipeLevelAll = "All";
        public const string JsonWipeLevelExcludeSystemAndAntivirus = "ExcludeSystemAndAntivirus";
        public const string JsonWipeLevelExcludeSystem = "ExcludeSystem";
        public const string JsonWipeLevelExcludeAntivirus = "ExcludeAntivirus";
        public const string JsonWipeLevelUseManual = "UseManual";

        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "paused")]
        public bool Paused { get; set; }

        [JsonProperty(PropertyName = "showSystrayIcon")]
        public bool ShowSystrayIcon { get; set; }

        [JsonIgnore]
        public WipeLevel WipeLevel { 
            get { 
                switch (JsonWipeLevel){
                    case JsonWipeLevelAll : return WipeLevel.All;
                    case JsonWipeLevelExcludeSystem : return WipeLevel.ExcludeSystem;
                    case JsonWipeLevelExcludeAntivirus : return WipeLevel.ExcludeAntivirus;
                    case JsonWipeLevelExcludeSystemAndAntivirus : return WipeLevel.ExcludeSystemAndAntivirus;
                    case JsonWipeLevelUseManual : return WipeLevel.UseManual;
                    // Any string outside the five constants, including null, reads as All, and the
                    // stored string itself is left unchanged.
                    default: return WipeLevel.All;
                }
            }
            set { 
                switch (value){
                    case WipeLevel.All : JsonWipeLevel = JsonWipeLevelAll; break;
                    case WipeLevel.ExcludeSystem : JsonWipeLevel = JsonWipeLevelExcludeSystem; break;
                    case WipeLevel.ExcludeAntivirus : JsonWipeLevel = JsonWipeLevelExcludeAntivirus; break;
                    case WipeLevel.ExcludeSystemAndAntivirus : JsonWipeLevel = JsonWipeLevelExcludeSystemAndAntivirus; break;
                    case WipeLevel.UseManual : JsonWipeLevel = JsonWipeLevelUseManual; break;
                    default: JsonWipeLevel = JsonWipeLevelAll; break;
                }
            }
        }

        [JsonProperty(PropertyName = "wipeLevel")][Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonWipeLevel { get; set; } = JsonWipeLevelAll;

        /// <summary>
        /// Each list setter stores the value and then calls Normalize on that same object, so the
        /// caller's list is changed as well; null is stored without normalizing.
        /// </summary>
        private FileList _fileListDefault;
        [JsonProperty(PropertyName = "listDefault")]public FileList FileListDefault { 
            get => _fileListDefault; set {
                _fileListDefault = value; 
                _fileListDefault?.Normalize();
            } 
        }

        private FileList _fileListSystem;
        [JsonProperty(PropertyName = "listExcludeSystem")]public FileList FileListSystem { 
            get => _fileListSystem; set {
                _fileListSystem = value; 
                _fileListSystem?.Normalize();
            } 
        }

        private FileList _fileListAntivirus;
        [JsonProperty(PropertyName = "listExcludeAntivirus")]public FileList FileListAntivirus { 
            get => _fileListAntivirus; set {
                _fileListAntivirus = value; 
                _fileListAntivirus?.Normalize();
            } 
        }

        private FileList _fileListSystemAndAntivirus;
        [JsonProperty(PropertyName = "listExcludeSystemAndAntivirus")]public FileList FileListSystemAndAntivirus { 
            get => _fileListSystemAndAntivirus; 
            set {
                _fileListSystemAndAntivirus = value; 
                _fileListSystemAndAntivirus?.Normalize();
            } 
        }

        private FileList _fileListCommon;
        [JsonProperty(PropertyName = "listCommon")]public FileList FileListCommon { 
            get => _fileListCommon; set {
                _fileListCommon = value; 
                _fileListCommon?.Normalize();
            } 
        }

        public TransparentWipingBody() : base()
        {
            // All five lists start out absent, and the null-conditional calls mean Normalize does
            // not run.
            FileListAntivirus = null;
            FileListCommon = null;
            FileListDefault = null;
            FileListSystem = null;
            FileListSystemAndAntivirus = null;
        }

        [JsonIgnore]
        public override string JsonEntityName => $"bodyTW";

        public override void UpdateValuePublicPropertiesFrom(TransparentWipingBody anotherObj)
        {
            Enabled = anotherObj.Enabled;
            Paused = anotherObj.Paused;
            ShowSystrayIcon = anotherObj.ShowSystrayIcon;
            // Copied through the enum property, so a source string that is not recognized arrives
            // here as All.
            WipeLevel = anotherObj.WipeLevel;
        }

        public override void UpdateReferencePublicPropertiesFrom(TransparentWipingBody body)
        {
            // Only non-null source lists are cloned in. A null source list leaves this body's
            // current list in place, so the result can mix old and new lists.
            if (body.FileListAntivirus != null)
            {
                // Clones are assigned through the setter, so each copied list is normalized.
                FileListAntivirus = body.FileListAntivirus.Clone();
            }

            if (body.FileListCommon != null)
            {
                FileListCommon = body.FileListCommon.Clone();
            }

            if (body.FileListDefault != null)
            {
                FileListDefault = body.FileListDefault.Clone();
            }

            if (body.FileListSystem != null)
            {
                FileListSystem = body.FileListSystem.Clone();
            }

            if (body.FileListSystemAndAntivirus != null)
            {
                FileListSystemAndAntivirus = body.FileListSystemAndAntivirus.Clone();
            }
        }

        public override void UpdateMetaPublicPropertiesFrom(TransparentWipingBody anotherObj)
        {
        }

        [Obsolete("TransparentWipingBody class does not implement IUniquelyIdentified interface")]
        public override bool IsIdOnlySerialization
        {
            get
            {
                return false;
            }
            set
            {
                // Reading always gives false, and setting throws MemberAccessException.
                throw new MemberAccessException("TransparentWipingBody class does not implement IUniquelyIdentified interface");
            }
        }
        public override void SetParent(JsonDalObject obj)
        {
            // Sets the base parent first, then points each non-null list back at this body. Call
            // it again after replacing a list, because the setters do not set a parent.
            base.SetParent(obj);

            if (FileListAntivirus != null)
                FileListAntivirus.SetParent(this);
            if (FileListCommon != null)
                FileListCommon.SetParent(this);
            if (FileListDefault != null)
                FileListDefault.SetParent(this);
            if (FileListSystem != null)
                FileListSystem.SetParent(this);
            if (FileListSystemAndAntivirus != null)
                FileListSystemAndAntivirus.SetParent(this);
        }
    }
}
