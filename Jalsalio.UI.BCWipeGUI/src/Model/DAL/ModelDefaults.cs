// ReSharper disable once CheckNamespace
namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    /// <summary>
    /// Each member has an explicit number, so reordering members leaves their values unchanged, and
    /// an unset field reads as Undefined.
    /// </summary>
    public enum WipingSchemeEventType
    {
        Undefined = 0,
        GetAllSchemes = 1,
        AddScheme = 2,
        DeleteScheme = 3
    }
    /// <summary>
    /// None is 0, so a field of this type that is never set names no algorithm.
    /// </summary>
    public enum EncryptionAlgorithm
    {
        None = 0,
        Rijndael = 1,
        Blowfish = 2,
        Twofish = 3,
        GOST = 4
    }

    public enum SystemEventStatus
    {
        Undefined = 0,
        Error = 1,
        StopMessage = 2,
        Details = 3
    }

    public enum VolumeType
    {
        Undefined = 0,
        Fixed = 1,
        Removable = 2,
        Remote = 3
    }

    /// <summary>
    /// None is 0, so an unset field reads as None.
    /// </summary>
    public enum ComputerStateType
    {
        None = 0,
        EntireAll = 1,
        EntireCheckedOnly = 2,
        Difference = 3,
        SaveTask = 4
    }
}
