/*
 * Lists the encryption algorithms a model value can name, with None at zero so a default enum
 * value means no algorithm.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    using System.Diagnostics.CodeAnalysis;

    public enum EncryptionAlgorithm
    {
        [SuppressMessage("Microsoft.Naming", "CA1720", Justification = "Part of model that works with serializer.")]
        None = 0,
        Rijndael = 1,
        Blowfish = 2,
        Twofish = 3,
        GOST = 4,
    }
}
