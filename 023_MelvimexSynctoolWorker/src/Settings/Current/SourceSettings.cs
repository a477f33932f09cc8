/*
 * Describes one sync source: its type, name, description, org-unit handling, merge strategy and
 * type-specific settings sections. Create builds a source of a given type with only the sections
 * for that type set and the rest left null. Clone copies a source by writing it to XML and reading
 * it back.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    [System.Serializable()]
    public class SourceSettings
    {
        internal SourceSettings()
        {
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any type other than Excel, LDAP, Exchange or
        /// Random.
        /// </summary>
        public static SourceSettings Create(EMelvimexLocalSyncSettingsType settingsType)
        {
            SourceSettings settings;
            switch (settingsType)
            {
                case EMelvimexLocalSyncSettingsType.Excel:
                    settings = new SourceSettings
                    {
                        SettingsType = EMelvimexLocalSyncSettingsType.Excel,
                        ExcelSyncSettings = new ExcelSyncSettings()
                    };
                    break;
                case EMelvimexLocalSyncSettingsType.LDAP:
                    // LDAP gets fresh settings and variables whose ServerVariablesList is a copy
                    // of the three default names.
                    settings = new SourceSettings
                    {
                        SettingsType = EMelvimexLocalSyncSettingsType.LDAP,
                        LdapSyncSettings = new LdapSyncSettings(),
                        LdapSyncVariables = new LdapSyncVariables
                        {
                            ServerVariablesList = LdapSyncVariables.DefaultVariablesList.ToList()
                        }
                    };
                    break;
                case EMelvimexLocalSyncSettingsType.Exchange:
                    // Exchange turns three lookup defaults off and keeps distribution group
                    // members on; the other switches keep their class defaults.
                    settings = new SourceSettings
                    {
                        SettingsType = EMelvimexLocalSyncSettingsType.Exchange,
                        ExchangeSettings = new ExchangeSettings
                        {
                            GetADGroupMember = false,
                            GetADPermissionSendAs = false,
                            GetRecipient = false,
                            GetDistributionGroupMember = true
                        },
                        ExchangeSyncVariables = new ExchangeSyncVariables()
                    };
                    break;
                case EMelvimexLocalSyncSettingsType.Random:
                    settings = new SourceSettings
                    {
                        SettingsType = EMelvimexLocalSyncSettingsType.Random,
                        RandomSourceSettings = new RandomSourceSettings()
                    };
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(settingsType));
            }
            return settings;
        }

        /// <summary>
        /// Makes a deep copy through XmlSerializer, so only the members XmlSerializer writes
        /// survive. XmlIgnore members of the sections come back with their initializer values.
        /// </summary>
        public SourceSettings Clone()
        {
            // GetType() makes a subclass serialize as itself rather than as SourceSettings.
            var ser = new XmlSerializer(GetType());
            using (var ms = new MemoryStream())
            {
                ser.Serialize(ms, this);
                // Rewinds the stream; reading from the end after Serialize would find no XML and
                // throw.
                ms.Position = 0;
                // The as cast yields null instead of throwing if the result is not a
                // SourceSettings.
                return ser.Deserialize(ms) as SourceSettings;
            }
        }

        [System.ComponentModel.DefaultValue(null)]
        public string CustomOrgUnitName { get; set; }

        public string Description { get; set; }

        [Traversable]
        public ExcelSyncSettings ExcelSyncSettings { get; set; }

        [Traversable]
        public ExchangeSettings ExchangeSettings { get; set; }

        [Traversable]
        public ExchangeSyncVariables ExchangeSyncVariables { get; set; }

        [Traversable]
        public LdapSyncSettings LdapSyncSettings { get; set; }

        [Traversable]
        public LdapSyncVariables LdapSyncVariables { get; set; }

        [Traversable]
        public RandomSourceSettings RandomSourceSettings { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// Starts as "NL"; a stored value replaces it.
        /// </summary>
        public string DefaultPhoneRegion { get; set; } = "NL";

        [System.ComponentModel.DefaultValue(EOrganizationalUnitSelectionMode.None)]
        public EOrganizationalUnitSelectionMode OrgUnitSelectionMode { get; set; }

        public EMelvimexLocalSyncSettingsType SettingsType { get; set; }

        public ESourceMergeStrategy SourceMergeStrategy { get; set; }

        public bool ReplaceGroupMemberWithMembers { get; set; }
    }
}
