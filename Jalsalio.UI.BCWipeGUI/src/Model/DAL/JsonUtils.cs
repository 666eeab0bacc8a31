/*
 * Maps the encryption algorithm text that appears in JSON to the EncryptionAlgorithm enum, and
 * holds the literal on/off switch values. Text that matches no constant, including null, falls
 * back to EncryptionAlgorithm.None.
 */
namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class JsonUtils
    {

        /// <summary>
        /// Plain string constants for on/off switches in JSON; no code in this class reads them.
        /// </summary>
        public const string JsonValueOn = "on";
        public const string JsonValueOff = "off";

        public const string JsonEncryptionAlgorithmNone = "";
        public const string JsonEncryptionAlgorithmRijndael = "Rijndael 256-bit key";
        public const string JsonEncryptionAlgorithmBlowfish = "Blowfish 448-bit key";
        public const string JsonEncryptionAlgorithmTwofish = "Twofish 256-bit key";
        public const string JsonEncryptionAlgorithmGOST = "GOST 28147-89 256-bit key";

        /// <summary>
        /// Matching is exact and case-sensitive, so "rijndael 256-bit key" is not recognised and
        /// yields None through the default branch.
        /// </summary>
        public static EncryptionAlgorithm GetEncryptionAlgorithmFromJson(string json)
        {
            switch (json)
            {
                case JsonEncryptionAlgorithmNone: return EncryptionAlgorithm.None;
                case JsonEncryptionAlgorithmRijndael: return EncryptionAlgorithm.Rijndael;
                case JsonEncryptionAlgorithmBlowfish: return EncryptionAlgorithm.Blowfish;
                case JsonEncryptionAlgorithmTwofish: return EncryptionAlgorithm.Twofish;
                case JsonEncryptionAlgorithmGOST: return EncryptionAlgorithm.GOST;
                default:
                    return EncryptionAlgorithm.None;
            }
        }
    }
}
