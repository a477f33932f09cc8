/*
 * A per-account settings bag with no logic of its own. UserConfigurationFileWriterQueue serializes
 * each instance to XML in a folder named after AccountId, and skips instances whose AccountId is
 * null or empty. Several flags default to true and both sets start empty, so a freshly built
 * instance is usable.
 */
using System;
using System.Collections.Generic;
using Melvimex.Collections;

namespace Melvimex.Configuration.UserConfiguration
{
    public class UserConfiguration
    {
        public string AccountId { get; set; }
        public bool CanBeRemoved { get; set; } = true;
        public bool IsOriginal { get; set; }
        public bool CheckRecipientCount { get; set; }
        public bool DecryptInboxMessages { get; set; }
        public string DelegateAccountId { get; set; }
        public string EmailAddress { get; set; }
        public DateTime FirstSentItemsSyncCheck { get; set; }
        public DateTime LastSentItemsSyncCheck { get; set; }
        public DateTime LastUpdateRevokeDeleteAdminPolicy { get; set; }
        public string RootStoreID { get; set; }
        public string Secret { get; set; }
        public string SentTestMailSubject { get; set; }
        public string TrustedDeviceToken { get; set; }
        public bool UseBackendSettings { get; set; }
        public string MelvimexFolderID { get; set; }

        public bool AlwaysEnableMelvimex { get; set; }
        public bool DecryptSentMessages { get; set; }

        public HashSet<string> Aliases { get; set; } = new HashSet<string>();
        /// <summary>
        /// Get-only, so callers add to and remove from this one set instead of replacing it.
        /// </summary>
        public HashSet<string> SentItemFolders { get; } = new HashSet<string>();
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Unlike the two sets, this has no initializer and is null until assigned.
        /// </summary>
        public SerializableStringDictionary Tutorials { get; set; }

        /// <summary>
        /// Both obsolete flags still default to true on construction.
        /// </summary>
        [Obsolete("Deprecated on 31-01-2017")] public bool DefaultMessageSecured { get; set; } = true;
        [Obsolete("Deprecated on 31-01-2017")] public bool EnableMelvimexWhenBRIsTriggered { get; set; } = true;
    }
}
