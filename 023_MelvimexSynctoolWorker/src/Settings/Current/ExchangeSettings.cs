/*
 * Describes how to reach Exchange and which data to collect from it. The connection side covers
 * the login method, credentials, certificate, organization and server; the collection side covers
 * a filter, the mailbox and recipient types to sync, and the lookups to run. Most switches pair a
 * DefaultValue with an equal initializer, so XmlSerializer leaves them out of the file when
 * unchanged and restores them from the initializer on load. GetDefaultBoxesToSync supplies the
 * full list of known type names for choosing BoxTypesToSync or UserBoxTypesToSync.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    public class ExchangeSettings
    {
        public bool ApplyFilter { get; set; }

        [TemplateRemove]
        [DefaultValue(null)]
        public string ExchangeAdminUserName { get; set; }

        [DefaultValue(null)]
        [TemplateRemove]
        [Encryptable]
        public string ExchangeAdminUserPassword { get; set; }
        [TemplateRemove]
        [DefaultValue(null)]
        public string ExchangeApplicationId { get; set; }
        [TemplateRemove]
        [DefaultValue(null)]
        public string ExchangeCertificateLocation { get; set; }
        [DefaultValue(null)]
        [TemplateRemove]
        [Encryptable]
        public string ExchangeCertificatePassword { get; set; }

        /// <summary>
        /// True for every login method except OnPremiseUser; it is computed from
        /// ExchangeLoginMethod and never stored.
        /// </summary>
        [XmlIgnore]
        public bool IsExchangeO365 => ExchangeLoginMethod != EExchangeLoginMethod.OnPremiseUser;

        public EExchangeLoginMethod ExchangeLoginMethod { get; set; }

        [TemplateRemove]
        [DefaultValue(null)]
        public string ExchangeOrganization { get; set; }

        [TemplateRemove]
        [DefaultValue(null)]
        public string ExchangeServerLocation { get; set; }

        public bool AsPositiveFilter { get; set; } = true;

        public string FilterText { get; set; }

        public string FilterVariable {get; set;}

        [DefaultValue(false)]
        public bool GetUsers { get; set; }

        [DefaultValue(null)]
        public string OuFilter { get; set; }

        [DefaultValue(false)]
        public bool UseExoCommands { get; set; }

        [DefaultValue(null)]
        public string ExoCommandProperties { get; set; }

        [DefaultValue(null)]
        public string ExoCommandPropertySets { get; set; }

        /// <summary>
        /// Starts with only SharedMailbox, while UserBoxTypesToSync below starts with only
        /// UserMailbox.
        /// </summary>
        public HashSet<string> BoxTypesToSync { get; set; } = new HashSet<string>() { "SharedMailbox" };

        /// <summary>
        /// DefaultValue(true) matches the initializer, so the element is written only when false
        /// and a missing element loads as true. The same holds for the true-valued flags down to
        /// RunPSOutOfProcess.
        /// </summary>
        [DefaultValue(true)]
        public bool GetADGroupMember { get; set; } = true;

        [DefaultValue(true)]
        public bool GetADPermissionSendAs { get; set; } = true;

        [DefaultValue(true)]
        public bool GetDistributionGroupMember { get; set; } = true;

        [DefaultValue(true)]
        public bool GetRecipient { get; set; } = true;

        [DefaultValue(true)]
        public bool GetGroups { get; set; } = true;

        [DefaultValue(true)]
        public bool UseKerberos { get; set; } = true;

        public HashSet<string> UserBoxTypesToSync { get; set; } = new HashSet<string>() { "UserMailbox" };

        [DefaultValue(false)]
        public bool UseMFAWorkaround { get; set; }

        [DefaultValue(true)]
        public bool RunPSOutOfProcess { get; set; } = true;

        /// <summary>
        /// Sets the starting text of the filter variable; a FilterVariable element in a loaded file
        /// overwrites it.
        /// </summary>
        public ExchangeSettings()
        {
            FilterVariable = "Shared mailbox email address";
        }

        /// <summary>
        /// Returns a new list on each call, so callers may change it. With forGroup false the list
        /// has 13 names ending in UserMailbox; with forGroup true it has the same first 12 names
        /// without UserMailbox.
        /// </summary>
        public static List<string> GetDefaultBoxesToSync(bool forGroup)
        {
            if (!forGroup)
            {
                return new List<string> 
                {
                    "GroupMailbox",
                    "LegacyMailbox",
                    "ResourceMailbox",
                    "RoomMailbox",
                    "SchedulingMailbox",
                    "SharedMailbox",
                    "TeamMailbox",
                    "EquipmentMailbox",
                    "MailUniversalSecurityGroup",
                    "DistributionGroup",
                    "DynamicDistributionGroup",
                    "MailUniversalDistributionGroup",
                    "UserMailbox"
                };                
            }
            return new List<string> 
            { 
                "GroupMailbox",
                "LegacyMailbox",
                "ResourceMailbox",
                "RoomMailbox",
                "SchedulingMailbox",
                "SharedMailbox",
                "TeamMailbox",
                "EquipmentMailbox",
                "MailUniversalSecurityGroup",
                "DistributionGroup",
                "DynamicDistributionGroup",
                "MailUniversalDistributionGroup"
            };
        }
    }
}
