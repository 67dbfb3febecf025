/*
 * Gives a read-only, typed view of the dictionary the platform sent for a signed-in
 * identity-provider account. Each property reads one fixed key from it, with null as the default.
 */
using System;
using System.Collections.Generic;

namespace Valrinor.SDK
{
    /// <summary>
    /// The identity provider account the player signed in with, as the platform reports it.
    /// </summary>
    [Serializable]
    public sealed class NZIdpAccount : NZObject<string, object>
    {
        /// <summary>
        /// Internal, so only SDK code builds one; NZObject keeps the dictionary passed in, not a
        /// copy.
        /// </summary>
        internal NZIdpAccount(Dictionary<string, object> dic)
            : base(dic)
        { }

        /// <summary>
        /// These are the wire keys, and two differ from their property names: idpUserId reads
        /// "userId" and idpAccessToken reads "accessToken".
        /// </summary>
        private static readonly string keyIdpCode = "idpCode";
        private static readonly string keyIdpUserId = "userId";
        private static readonly string keyIdpAccessToken = "accessToken";
        private static readonly string keyUuid = "uuid";
        private static readonly string keyServiceUserId = "serviceUserId";
        private static readonly string keySdkVer = "sdkVer";
        private static readonly string keyClientId = "clientId";

        /// <summary>
        /// Each getter looks its key up on every call, so a value set later through the indexer
        /// shows up in the property.
        /// </summary>
        public string idpCode
        {
            get { return this.GetValueOrDefault<string, string>(keyIdpCode, null); }
        }

        public string idpUserId
        {
            get { return this.GetValueOrDefault<string, string>(keyIdpUserId, null); }
        }

        public string idpAccessToken
        {
            get { return this.GetValueOrDefault<string, string>(keyIdpAccessToken, null); }
        }

        public string uuid
        {
            get { return this.GetValueOrDefault<string, string>(keyUuid, null); }
        }

        public string serviceUserId
        {
            get { return this.GetValueOrDefault<string, string>(keyServiceUserId, null); }
        }

        public string sdkVer
        {
            get { return this.GetValueOrDefault<string, string>(keySdkVer, null); }
        }

        public string clientId
        {
            get { return this.GetValueOrDefault<string, string>(keyClientId, null); }
        }
    }
}
