/*
 * Defines two JSON payload objects. TransparentWipingBody holds on/off flags, a wipe level and
 * five file lists; SwapFileEncryptionBody holds flags and an encryption algorithm. Enum-typed
 * properties are views over string properties, and only the strings are serialized. Reading an
 * unrecognized string falls back to a default member, and writing an unmapped enum value stores
 * that default's string. Each FileList is normalized whenever it is assigned, SetParent pushes the
 * body down as parent of every list present, and update methods copy values and clone lists into
 * the existing instance.
 */
using System;

using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    public class TransparentWipingBody : BCWipeFamilyJsonDalObject<TransparentWipingBody>
    {
        #region Json constants
        /// <summary>
        /// JSON strings for the wipeLevel property; WipeLevel maps each one to and from the
        /// matching WipeLevel member.
        /// </summary>
        public const string JsonWipeLevelAll = "All";
        public const string JsonWipeLevelExcludeSystemAndAntivirus = "ExcludeSystemAndAntivirus";
        public const string JsonWipeLevelExcludeSystem = "ExcludeSystem";
        public const string JsonWipeLevelExcludeAntivirus = "ExcludeAntivirus";
        public const string JsonWipeLevelUseManual = "UseManual";
        #endregion

        #region DAL
        /// <summary>
        /// Backing fields, so that each list setter can normalize the value assigned to it.
        /// </summary>
        private FileList _fileListDefault;
        private FileList _fileListSystem;
        private FileList _fileListAntivirus;
        private FileList _fileListSystemAndAntivirus;
        private FileList _fileListCommon;
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
        [JsonProperty("paused")]
        public bool Paused { get; set; }
        [JsonProperty("showSystrayIcon")]
        public bool ShowSystrayIcon { get; set; }

        [JsonIgnore]
        public WipeLevel WipeLevel
        {
            get
            {
                // Null or unrecognized strings read as WipeLevel.All, the same as "All" itself.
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
                // Values outside the five named members store "All", so reading them back gives
                // WipeLevel.All.
                switch (value)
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
        [JsonProperty("listDefault")]
        public FileList FileListDefault
        {
            get { return _fileListDefault; }
            set {
                _fileListDefault = value;
                // Normalize runs on every non-null assignment, including the clones assigned in
                // UpdateReferencePublicPropertiesFrom; assigning null skips it.
                _fileListDefault?.Normalize();
            }

        }
        [JsonProperty("listExcludeSystem")]
        public FileList FileListSystem
        {
            get { return _fileListSystem; }
            set
            {
                _fileListSystem = value;
                _fileListSystem?.Normalize();
            }
        }
        [JsonProperty("listExcludeAntivirus")]
        public FileList FileListAntivirus
        {
            get { return _fileListAntivirus; }
            set
            {
                _fileListAntivirus = value;
                _fileListAntivirus?.Normalize();
            }
        }
        [JsonProperty("listExcludeSystemAndAntivirus")]
        public FileList FileListSystemAndAntivirus
        {
            get { return _fileListSystemAndAntivirus; }
            set
            {
                _fileListSystemAndAntivirus = value;
                _fileListSystemAndAntivirus?.Normalize();
            }
        }
        [JsonProperty("listCommon")]
        public FileList FileListCommon
        {
            get { return _fileListCommon; }
            set
            {
                _fileListCommon = value;
                _fileListCommon?.Normalize();
            }
        }
        [JsonProperty("wipeLevel")]
        [System.Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonWipeLevel { get; set; } = JsonWipeLevelAll;
        #endregion

        public TransparentWipingBody() : base()
        {
            // These setter calls leave all five lists null, and with a null value the setters skip
            // Normalize.
            FileListAntivirus = null;
            FileListCommon = null;
            FileListDefault = null;
            FileListSystem = null;
            FileListSystemAndAntivirus = null;
        }

        [JsonIgnore]
        public override string JsonEntityName => "bodyTW";

        public override void UpdateValuePublicPropertiesFrom(TransparentWipingBody anotherObj)
        {
            Enabled = anotherObj.Enabled;
            Paused = anotherObj.Paused;
            ShowSystrayIcon = anotherObj.ShowSystrayIcon;
            // Copied through the enum property, so an unrecognized source string arrives as "All":
            // source "Custom" gives WipeLevel.All, and the target's JsonWipeLevel becomes "All".
            WipeLevel = anotherObj.WipeLevel;
        }

        public override void UpdateReferencePublicPropertiesFrom(TransparentWipingBody body)
        {
            // Only lists present on the source are cloned. A null source list leaves this body's
            // current list in place, so the result can mix old and copied lists. The clones are
            // not re-parented here; SetParent does that.
            if (body.FileListAntivirus != null)
                FileListAntivirus = body.FileListAntivirus.Clone();
            if (body.FileListCommon != null)
                FileListCommon = body.FileListCommon.Clone();
            if (body.FileListDefault != null)
                FileListDefault = body.FileListDefault.Clone();
            if (body.FileListSystem != null)
                FileListSystem = body.FileListSystem.Clone();
            if (body.FileListSystemAndAntivirus != null)
                FileListSystemAndAntivirus = body.FileListSystemAndAntivirus.Clone();
        }

        public override void UpdateMetaPublicPropertiesFrom(TransparentWipingBody anotherObj)
        { }

        [System.Obsolete("TransparentWipingBody class does not implement IUniquelyIdentified interface")]
        public override bool IsIdOnlySerialization
        {
            get => false;
            // Reads always return false; any assignment throws.
            set => throw new System.MemberAccessException("TransparentWipingBody class does not implement IUniquelyIdentified interface");
        }

        public override void SetParent(JsonDalObject obj)
        {
            // After the base parent is set, each non-null list gets this body as its parent. A
            // list assigned later needs another SetParent call.
            base.SetParent(obj);
            FileListAntivirus?.SetParent(this);
            FileListCommon?.SetParent(this);
            FileListDefault?.SetParent(this);
            FileListSystem?.SetParent(this);
            FileListSystemAndAntivirus?.SetParent(this);
        }
    }

    /// <summary>
    /// Serialized as bodySFE. It holds the swap file encryption flags and algorithm but no lists,
    /// so its reference and meta updates are empty.
    /// </summary>
    public class SwapFileEncryptionBody : BCWipeFamilyJsonDalObject<SwapFileEncryptionBody>
    {
        /// <summary>
        /// Each Algorithm member maps one-to-one to a JSON constant below; Rijndael's JSON string
        /// is the JsonAlgorithmRanjael constant.
        /// </summary>
        public enum Algorithm { None, Rijndael, Blowfish, Twofish, Gost }
        public const string JsonAlgorithmNone = "";
        public const string JsonAlgorithmRanjael = "Ranjael";
        public const string JsonAlgorithmBlowfish = "Blowfish";
        public const string JsonAlgorithmTwofish = "Twofish";
        public const string JsonAlgorithmGost = "GOST";

        #region DAL Value Public Properties
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonIgnore]
        public Algorithm EncryptionAlgorithm {
            // Reading goes through GetAlgorithmEnumFromJson, so the initial value and any unknown
            // string read as None.
            get { return GetAlgorithmEnumFromJson(JsonEncryptionAlgorithm); }
            set {
                // Unmapped enum values store the None string, so a get after any set returns one
                // of the five named members.
                switch (value)
                {
                    case Algorithm.None:
                        JsonEncryptionAlgorithm = JsonAlgorithmNone;
                        break;

                    case Algorithm.Rijndael:
                        JsonEncryptionAlgorithm = JsonAlgorithmRanjael;
                        break;

                    case Algorithm.Blowfish:
                        JsonEncryptionAlgorithm = JsonAlgorithmBlowfish;
                        break;

                    case Algorithm.Twofish:
                        JsonEncryptionAlgorithm = JsonAlgorithmTwofish;
                        break;

                    case Algorithm.Gost:
                        JsonEncryptionAlgorithm = JsonAlgorithmGost;
                        break;

                    default:
                        JsonEncryptionAlgorithm = JsonAlgorithmNone;
                        break;

                }
            }
        }

        [JsonProperty("encryptionAlgorithm")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonEncryptionAlgorithm { get; set; } = string.Empty;

        [JsonProperty("randomDataWhenOsStart")]
        public bool RandomOnStart { get; set; }

        /// <summary>
        /// Nullable and starting as false; UpdateValuePublicPropertiesFrom copies a null as it is.
        /// </summary>
        [JsonProperty("rebootRequired")]
        public bool? RebootRequired { get; set; } = false;
        #endregion

        #region Constructor
        public SwapFileEncryptionBody() : base() { }
        #endregion

        [JsonIgnore]
        public override string JsonEntityName => "bodySFE";

        public override void UpdateValuePublicPropertiesFrom(SwapFileEncryptionBody anotherObj)
        {
            Enabled = anotherObj.Enabled;
            // Copied through the enum, so an unknown source algorithm string becomes the None
            // string here.
            EncryptionAlgorithm = anotherObj.EncryptionAlgorithm;
            RandomOnStart = anotherObj.RandomOnStart;
            RebootRequired = anotherObj.RebootRequired;
        }

        public override void UpdateReferencePublicPropertiesFrom(SwapFileEncryptionBody body)
        { }

        public override void UpdateMetaPublicPropertiesFrom(SwapFileEncryptionBody anotherObj)
        { }

        [Obsolete("SwapFileEncryptionBody class does not implement IUniquelyIdentified interface")]
        public override bool IsIdOnlySerialization
        {
            get => false;
            set => throw new System.MemberAccessException("TransparentWipingBody class does not implement IUniquelyIdentified interface");
        }

        public static Algorithm GetAlgorithmEnumFromJson(string json)
        {
            // A null argument matches no case and falls to default, returning None like any
            // unrecognized string.
            switch (json)
            {
                case JsonAlgorithmNone:
                    return Algorithm.None;

                case JsonAlgorithmRanjael:
                    return Algorithm.Rijndael;

                case JsonAlgorithmBlowfish:
                    return Algorithm.Blowfish;

                case JsonAlgorithmTwofish:
                    return Algorithm.Twofish;

                case JsonAlgorithmGost:
                    return Algorithm.Gost;

                default:
                    return Algorithm.None;
            }
        }
    }
}
