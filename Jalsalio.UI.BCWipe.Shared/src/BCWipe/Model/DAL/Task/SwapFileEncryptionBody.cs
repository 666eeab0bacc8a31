/*
 * Holds the swap-file encryption settings serialized under "bodySFE": an enabled flag, an
 * algorithm, a random-data-on-start flag and a nullable reboot-required flag. The algorithm is
 * stored in JSON as the string JsonEncryptionAlgorithm. The EncryptionAlgorithm property converts
 * that string through JsonUtils on read and back to a fixed name on write. Copying between
 * instances carries data only in the value step.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.Properties;
using Jalsalio.UI.MVVM.Extensions;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    public class SwapFileEncryptionBody : BCWipeJsonDalObject<SwapFileEncryptionBody>
    {

        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "encryptionAlgorithm")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonEncryptionAlgorithm { get; set; } = String.Empty;

        [JsonIgnore]
        public EncryptionAlgorithm EncryptionAlgorithm { 
            // Parsing is done in JsonUtils, so what an empty or unknown string maps to is decided
            // there.
            get => JsonUtils.GetEncryptionAlgorithmFromJson(JsonEncryptionAlgorithm);
            set
            {
                // None and any value not listed are both written as an empty string.
                switch (value)
                {
                    case EncryptionAlgorithm.None : JsonEncryptionAlgorithm = ""; break;
                    case EncryptionAlgorithm.Rijndael : JsonEncryptionAlgorithm = "Ranjael"; break;
                    case EncryptionAlgorithm.Blowfish : JsonEncryptionAlgorithm = "Blowfish"; break;
                    case EncryptionAlgorithm.Twofish : JsonEncryptionAlgorithm = "Twofish"; break;
                    case EncryptionAlgorithm.GOST : JsonEncryptionAlgorithm = "GOST"; break;
                    default : JsonEncryptionAlgorithm = ""; break;
                }
            }
        }

        [JsonProperty(PropertyName = "randomDataWhenOsStart")]
        public bool RandomOnStart { get; set; }

        /// <summary>
        /// Nullable, so a JSON null is kept as null, while a new instance starts at false.
        /// </summary>
        [JsonProperty(PropertyName = "rebootRequired")]
        public bool? RebootRequired { get; set; } = false;

        public SwapFileEncryptionBody() : base()
        {
        }

        [JsonIgnore]
        public override string JsonEntityName => $"bodySFE";

        public override void UpdateValuePublicPropertiesFrom(SwapFileEncryptionBody anotherObj)
        {
            Enabled = anotherObj.Enabled;
            // Goes through the string mapping in both directions, so the copy holds the fixed name
            // for the algorithm, not the source's raw string.
            EncryptionAlgorithm = anotherObj.EncryptionAlgorithm;
            RandomOnStart = anotherObj.RandomOnStart;
            RebootRequired = anotherObj.RebootRequired;
        }

        public override void UpdateReferencePublicPropertiesFrom(SwapFileEncryptionBody body)
        {
        }

        public override void UpdateMetaPublicPropertiesFrom(SwapFileEncryptionBody anotherObj)
        {
        }

        [Obsolete("SwapFileEncryptionBody class does not implement IUniquelyIdentified interface")]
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
            base.SetParent(obj);
        }
    }
}
