/*
 * Holds the two literal strings that GroupElement's tristate properties map to true and false; any
 * other value reads as null.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using Newtonsoft.Json;

    public class JsonUtils
    {
        #region Json Property Values

        public const string JsonValueOn = "on";

        public const string JsonValueOff = "off";
        #endregion
    }
}
