/*
 * Holds the transparent-wiping settings of a task: three flags, a wipe level, and five file lists,
 * one per exclusion case plus a common list. The wipe level is kept as a JSON string and exposed
 * as a WipeLevel enum, with All used for anything unrecognised in either direction. Each file list
 * is normalized when assigned, including during deserialization, because the JSON attributes sit
 * on the properties rather than the fields. Value updates copy the flags and level, while
 * reference updates clone only the lists the source actually has.
 */
using System;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    public class TransparentWipingBody : BCWipeJsonDalObject<TransparentWipingBody>
    {
        #region Constants
        
        /// <summary>
        /// Strings written to "wipeLevel"; the WipeLevel property maps each one to exactly one enum
        /// member.
        /// </summary>
        public const string JsonWipeLevelAll = "All";
        public const string JsonWipeLevelExcludeSystemAndAntivirus = "ExcludeSystemAndAntivirus";
        public const string JsonWipeLevelExcludeSystem = "ExcludeSystem";
        public const string JsonWipeLevelExcludeAntivirus = "ExcludeAntivirus";
        public const string JsonWipeLevelUseManual = "UseManual";

        #endregion

        #region Private properties

        /// <summary>
        /// Backing fields let the setters normalize each list on assignment; null is allowed and
        /// skips normalization.
        /// </summary>
        private FileList _fileListDefault;
        private FileList _fileListSystem;
        private FileList _fileListAntivirus;
        private FileList _fileListSystemAndAntivirus;
        private FileList _fileListCommon;

        #endregion


        #region Public properties


        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "paused")]
        public bool Paused { get; set; }

        [JsonProperty(PropertyName = "showSystrayIcon")]
        public bool ShowSystrayIcon { get; set; }

        // NOTE: Just as an example of a different type for the JSON property (json)  and for the app (app), do not use it in the app object, used only in the json part of the library 
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "wipeLevel")]
        public string JsonWipeLevel { get; set; } = JsonWipeLevelAll;


        /// <summary>
        /// Reading maps a null or unknown string to All, and setting an unlisted value stores the
        /// All string, so the property never yields anything outside the five listed levels.
        /// </summary>
        [JsonIgnore]
        public WipeLevel WipeLevel
        {
            get
            {
                switch (JsonWipeLevel)
                {
                    case JsonWipeLevelAll:
                        return WipeLevel.All;
                    case JsonWipeLevelExcludeSystem:
                        return WipeLevel.ExcludeSystem;
                    case JsonWipeLevelExcludeAntivirus:
                        return WipeLevel.ExcludeAntivirus;
                    case JsonWipeLevelExcludeSystemAndAntivirus:
                        return WipeLevel.ExcludeSystemAndAntivirus;
                    case JsonWipeLevelUseManual:
                        return WipeLevel.UseManual;
                    default:
                        return WipeLevel.All;
                }
            }
            set
            {
                switch(value)
                {
                    case WipeLevel.All:
                        JsonWipeLevel = JsonWipeLevelAll;
                        break;
                    case WipeLevel.ExcludeSystem:
                        JsonWipeLevel = JsonWipeLevelExcludeSystem;
                        break;
                    case WipeLevel.ExcludeAntivirus:
                        JsonWipeLevel = JsonWipeLevelExcludeAntivirus;
                        break;
                    case WipeLevel.ExcludeSystemAndAntivirus:
                        JsonWipeLevel = JsonWipeLevelExcludeSystemAndAntivirus;
                        break;
                    case WipeLevel.UseManual:
                        JsonWipeLevel = JsonWipeLevelUseManual;
                        break;
                    default:
                        JsonWipeLevel = JsonWipeLevelAll;
                        break;

                }

            }
        }

        /// <summary>
        /// Json.NET assigns through this setter, so a deserialized list is normalized as it
        /// arrives; the other four lists follow the same rule.
        /// </summary>
        [JsonProperty(PropertyName = "listDefault")]
        public FileList FileListDefault
        {
            get { return _fileListDefault; }
            set
            {
                _fileListDefault = value;
                _fileListDefault?.Normalize();
            }
        }

        [JsonProperty(PropertyName = "listExcludeSystem")]
        public FileList FileListSystem
        {
            get { return _fileListSystem; }
            set
            {
                _fileListSystem = value;
                _fileListSystem?.Normalize();
            }
        }

        [JsonProperty(PropertyName = "listExcludeAntivirus")]
        public FileList FileListAntivirus
        {
            get { return _fileListAntivirus; }
            set
            {
                _fileListAntivirus = value;
                _fileListAntivirus?.Normalize();
            }
        }

        [JsonProperty(PropertyName = "listExcludeSystemAndAntivirus")]
        public FileList FileListSystemAndAntivirus
        {
            get { return _fileListSystemAndAntivirus; }
            set
            {
                _fileListSystemAndAntivirus = value;
                _fileListSystemAndAntivirus?.Normalize();
            }
        }

        [JsonProperty(PropertyName = "listCommon")]
        public FileList FileListCommon
        {
            get { return _fileListCommon; }
            set
            {
                _fileListCommon = value;
                _fileListCommon?.Normalize();
            }
        }



        #endregion

        #region Constructors


        /// <summary>
        /// All five lists start as null; the null-conditional in each setter means Normalize is not
        /// called here.
        /// </summary>
        public TransparentWipingBody()
        {
            FileListAntivirus = null;
            FileListCommon = null;
            FileListDefault = null;
            FileListSystem = null;
            FileListSystemAndAntivirus = null;
        }
        

        #endregion

        #region Interfaces Implementation

        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                // Matches the "bodyTW" property name under which Task serializes AuxTwBody.
                return "bodyTW";
            }
        }

        #region ICopyUpdatable<TransparentWipingBody>



        /// <summary>
        /// WipeLevel is copied through the enum, so an unrecognised level string on the source
        /// arrives here as "All".
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TransparentWipingBody anotherObj)
        {
            this.Enabled = anotherObj.Enabled;
            this.Paused = anotherObj.Paused;
            this.ShowSystrayIcon = anotherObj.ShowSystrayIcon;
            this.WipeLevel = anotherObj.WipeLevel;
        }

        /// <summary>
        /// Each list present on the source is assigned as a clone through its property, so the
        /// clone is normalized by the setter; a null list on the source keeps the current list
        /// rather than clearing it.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TransparentWipingBody body)
        {
            if(body.FileListAntivirus != null)
            {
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
            // There is nothing with Meta
        }


        #endregion

        /// <summary>
        /// Reading always returns false, and assigning throws MemberAccessException.
        /// </summary>
        [Obsolete("TransparentWipingBody class does not implement IUniquelyIdentified interface")]
        public override bool IsIdOnlySerialization
        {
            get
            {
                return false;
            }
            set
            {
                throw new MemberAccessException("TransparentWipingBody class does not implement IUniquelyIdentified interface");
            }
        }



        #endregion
    }
}
