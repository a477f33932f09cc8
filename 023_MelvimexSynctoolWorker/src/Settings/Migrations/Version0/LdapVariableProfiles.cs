/*
 * Version0 mapping of sync fields to LDAP attribute names, with filter, group and server-type
 * options. MicrosoftADProfile returns a preset of Active Directory attribute names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Settings.Migrations.Version0
{
    [Serializable]
    public class LdapVariableProfiles
    {
        /// <summary>
        /// AsPositiveFilter starts true, and ServerVariablesList starts empty rather than null.
        /// </summary>
        public LdapVariableProfiles()
        {
            AsPositiveFilter = true;
            ServerVariablesList = new List<string>();
        }

        public bool ApplyFilter { get; set; }

        public bool AsPositiveFilter { get; set; }

        /// <summary>
        /// Uses the same default alias attribute as the current LdapSyncVariables.
        /// </summary>
        public string AliasLdapVariable { get; set; } = "proxyAddresses(smtp)";

        public string DelegateLdapVariable { get; set; }

        public string EmailAddressLdapVariable { get; set; }

        public string FilterText { get; set; }

        public string FilterVariable { get; set; }

        public bool GroupInGroups { get; set; }

        public string IsActiveLdapVariable { get; set; }

        public EMelvimexLdapServerType LdapServerType { get; set; }

        public string MemberOfLdapVariable { get; set; }

        public string MobilePhoneLdapVariable { get; set; }

        public string NameLdapVariable { get; set; }

        public List<string> ServerVariablesList { get; set; }

        public bool StartFromGroups { get; set; }

        public string MelvimexAccountKeyLdapVariable { get; set; }

        /// <summary>
        /// Fills six mappings, for example email from mail and the account key from objectGUID.
        /// AliasLdapVariable keeps proxyAddresses(smtp), while DelegateLdapVariable and the filter
        /// stay unset.
        /// </summary>
        public static LdapVariableProfiles MicrosoftADProfile()
        {
            return new LdapVariableProfiles()
            {
                EmailAddressLdapVariable = "mail",
                NameLdapVariable = "name",
                MobilePhoneLdapVariable = "mobile",
                IsActiveLdapVariable = "userAccountControl",
                MemberOfLdapVariable = "memberOf",
                MelvimexAccountKeyLdapVariable = "objectGUID"
            };
        }
    }
}
