/*
 * PrivacyGuardPacket reads JSON tokens named "privacyState" or "list" into PrivacyState or List
 * objects. ParseToken hands each token to ParsePrivacyGuardToken, which deserializes it with
 * Newtonsoft's ToObject, detaches the result from any parent and returns it as a one-element
 * array.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using System;
    using System.Collections.Generic;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
    using Jalsalio.UI.MVVM.Model.DAL.Json;
    using Newtonsoft.Json.Linq;

    public class PrivacyGuardPacket : Packet
    {
        /// <summary>
        /// PacketNames exposes these names, and they match the switch cases below one for one.
        /// </summary>
        private static readonly string[] _packetNames =
        {
            "privacyState",
            "list"
        };

        public PrivacyGuardPacket(BCWipeFamilyJsonDalObject obj) : base(obj)
        {
        }

        public PrivacyGuardPacket(string rawData) : base(rawData)
        {
        }

        public override string[] PacketNames => _packetNames;

        protected override JsonDalObject[] ParseToken(string tokenName, JToken token)
        {
            return ParsePrivacyGuardToken(tokenName, token);
        }


        private BCWipeFamilyJsonDalObject[] ParsePrivacyGuardToken(string tokenName, JToken token)
        {
            BCWipeFamilyJsonDalObject obj = null;
            switch (tokenName)
            {
                case "privacyState":
                    // ToObject fills the object from its JsonProperty attributes.
                    obj = token.ToObject<PrivacyState>();
                    break;
                case "list":
                    obj = token.ToObject<Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL.List>();
                    break;
                default:
                    // Any other token name throws NotSupportedException instead of returning an
                    // empty array.
                    throw new NotSupportedException($"Object token \"{tokenName}\" is not supported");
            }
            // Clears the parent, making the deserialized object the root of its hierarchy.
            obj.SetParent(null);
            return new BCWipeFamilyJsonDalObject[] { obj };
        }
    }
}
