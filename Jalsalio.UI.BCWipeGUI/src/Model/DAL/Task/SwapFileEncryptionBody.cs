/*
 * Holds the swap-file encryption settings of a task: two flags and the encryption algorithm. The
 * algorithm is stored as a raw JSON string and exposed as an EncryptionAlgorithm enum. Reading
 * converts through JsonUtils, and writing maps each enum member to one fixed string, so value
 * updates always pass the algorithm through the enum. Reference and meta updates do nothing
 * because the body holds only values.
 */
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;
using System;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    public class SwapFileEncryptionBody : BCWipeJsonDalObject<SwapFileEncryptionBody>
    {
        #region Public properties

        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "randomDataWhenOsStart")]
        public bool RandomOnStart { get; set; }

        /// <summary>
        /// Holds exactly the string read from JSON until the EncryptionAlgorithm setter overwrites
        /// it with one of its fixed strings.
        /// </summary>
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "encryptionAlgorithm")]
        public string JsonEncryptionAlgorithm { get; set; } = string.Empty;

        [JsonIgnore]
        public EncryptionAlgorithm EncryptionAlgorithm
        {
            get { return JsonUtils.GetEncryptionAlgorithmFromJson(JsonEncryptionAlgorithm); }
            set
            {
                // None and any unlisted enum value both store an empty string, so the two
                // serialize identically.
                switch(value)
                {
                    case EncryptionAlgorithm.None:
                        JsonEncryptionAlgorithm = ""; // answer from developing team
                        break;
                    case EncryptionAlgorithm.Rijndael:
                        JsonEncryptionAlgorithm = "Rijndael 256-bit key";
                        break;
                    case EncryptionAlgorithm.Blowfish:
                        JsonEncryptionAlgorithm = "Blowfish 448-bit key";
                        break;
                    case EncryptionAlgorithm.Twofish:
                        JsonEncryptionAlgorithm = "Twofish 256-bit key";
                        break;
                    case EncryptionAlgorithm.GOST:
                        JsonEncryptionAlgorithm = "GOST 28147-89 256-bit key";
                        break;
                    default:
                        JsonEncryptionAlgorithm = "";   // answer from developing team
                        break;
                }
            }
        }

        #endregion

        #region Constructors
        
        public SwapFileEncryptionBody()
        {
        }

        #endregion

        #region Interfaces Implementation
        #region IBCWipeJSONDALObject


        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                // Matches the "bodySFE" property name under which Task serializes AuxSfeBody.
                return "bodySFE";
            }
        }

        #endregion

        #region ICopyUpdatable<SwapFileEncryptionBody>

        /// <summary>
        /// The algorithm is copied through the enum property, so the source string is converted by
        /// JsonUtils and then rewritten by the setter instead of being copied verbatim.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(SwapFileEncryptionBody anotherObj)
        {
            this.Enabled = anotherObj.Enabled;
            this.EncryptionAlgorithm = anotherObj.EncryptionAlgorithm;
            this.RandomOnStart = anotherObj.RandomOnStart;
        }

        public override void UpdateReferencePublicPropertiesFrom(SwapFileEncryptionBody body)
        {
            
        }

        public override void UpdateMetaPublicPropertiesFrom(SwapFileEncryptionBody anotherObj)
        {
            // There is nothing with Meta
        }

        #endregion
        

        /// <summary>
        /// Reading always returns false, and assigning throws MemberAccessException.
        /// </summary>
        [Obsolete("SwapFileEncryptionBody class does not implement IUniquelyIdentified interface")]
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
