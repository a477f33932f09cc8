/*
 * Maps the fields a sync needs to LDAP attribute names: email, alias, name, phone, active flag,
 * internal id, membership, delegates and account key. It also holds filter and group options.
 * Alias attributes default to proxyAddresses(smtp) and internal ids to objectGUID, while
 * ServerVariablesList starts null and is filled by SourceSettings.Create.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Utils;
using Melvimex.Synctool.Worker.Common;
using System.ComponentModel;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    [Serializable]
    public class LdapSyncVariables
    {
        public string AliasLdapVariable { get; set; } = "proxyAddresses(smtp)";

        public bool AsPositiveFilter { get; set; } = true;

        public bool ApplyFilter { get; set; }

        public string DelegateLdapVariable { get; set; }

        public string EmailAddressLdapVariable { get; set; }

        public string FilterText { get; set; }

        public string FilterVariable { get; set; }

        public bool GetUsersAsGroups { get; set; }

        public bool GetGroups { get; set; }

        public string GroupEmailAddressLdapVariable { get; set; }
        public string GroupAliasLdapVariable { get; set; } = "proxyAddresses(smtp)";

        public bool GroupInGroups { get; set; }

        public string GroupInternalIdLdapVariable { get; set; } = "objectGUID";
        
        public string GroupIsActiveLdapVariable { get; set; }

        public string GroupNameLdapVariable { get; set; }

        public string InternalIdLdapVariable { get; set; } = "objectGUID";
        public string IsActiveLdapVariable { get; set; }

        public EMelvimexLdapServerType LdapServerType { get; set; }

        public string MobilePhoneLdapVariable { get; set; }

        public string MemberOfLdapVariable { get; set; } = "";

        public string MembersLdapVariable { get; set; } = "";

        public string NameLdapVariable { get; set; }

        public List<string> ServerVariablesList { get; set; }

        public string MelvimexAccountKeyLdapVariable { get; set; }

        /// <summary>
        /// Written only when true, since DefaultValue(false) matches the field's own default.
        /// </summary>
        [DefaultValue(false)]
        public bool SplitAttributesOnSemicolon { get; set; }

        /// <summary>
        /// Parameterless, so XmlSerializer can build the object before filling in the stored
        /// elements.
        /// </summary>
        public LdapSyncVariables()
        {

        }
        /// <summary>
        /// Static and not stored. SourceSettings.Create copies it with ToList, so editing a
        /// profile's list leaves this shared list unchanged.
        /// </summary>
        [XmlIgnore]
        public static readonly List<string> DefaultVariablesList = new List<string>
        {
            "proxyAddresses(smtp)",
            "proxyAddresses(SMTP)",
            "generated-password",
        };
    }    
}
