/*
 * Version0 top-level profile: one object holding the source type, every source section, and the
 * API, mail and proxy settings. It also carries the user and group add, update, disable and delete
 * switches as flat booleans.
 */
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Settings.Migrations.Version0
{
    [Serializable]
    public class MelvimexSyncSettings
    {
        /// <summary>
        /// DisableMissingUsers is the only switch that starts true, so a file without that element
        /// loads it as true.
        /// </summary>
        public MelvimexSyncSettings()
        {
            DisableMissingUsers = true;
        }

        public bool AddNewUsers { get; set; }

        public bool AddOrUpdateGroups { get; set; }

        public ApiSettings ApiSettings { get; set; }

        public bool ApplyEmailFilter { get; set; }

        public bool DeleteDisabledMelvimexUsers { get; set; }

        public string EmailFilterText { get; set; }

        public ExcelSettings ExcelSyncSettings { get; set; }

        public ExchangeSettings ExchangeSettings { get; set; }

        public LdapSettings LdapSyncSettings { get; set; }

        /// <summary>
        /// Specific settings voor LDAP geimporteerde properties
        /// </summary>
        public LdapVariableProfiles LdapSyncVariables { get; set; }

        public ResultsMailSettings MailSettings { get; set; }

        public bool NoSSOLogin { get; set; }

        public string ProfileDescription { get; set; }

        public string ProfileName { get; set; }

        /// <summary>
        /// Resolves to the Version0 ProxySettings, because a type in the enclosing namespace takes
        /// precedence over one brought in by a using directive.
        /// </summary>
        public ProxySettings ProxySettings { get; set; }
        public bool RemoveMissingGroups { get; set; }

        public EMelvimexLocalSyncSettingsType SettingsType { get; set; }

        public string SourceTargetMapFile { get; set; }

        public bool UpdateAllUsers { get; set; }

        public bool UpdateChangedUsers { get; set; }

        public bool UpdateMissingUsers { get; set; }
        public bool DisableMissingUsers { get; set; }
        /// <summary>
        /// A public field, not a property; it has no XmlIgnore, so XmlSerializer writes it too.
        /// </summary>
        public string currentPath;
    }
}
