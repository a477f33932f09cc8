using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    public class ExchangeMailBox : IToStringEx
    {
        /// <summary>
        /// Recipient types listed here are treated as shared boxes by default, which includes
        /// distribution and security groups as well as room and equipment mailboxes.
        /// </summary>
        internal static readonly List<string> DefaultSharedBoxTypes = new List<string>()
            {
                "GroupMailbox",
                "LegacyMailbox",
                "ResourceMailbox",
                "RoomMailbox",
                "SchedulingMailbox",
                "SharedMailbox",
                "TeamMailbox",
                "EquipmentMailbox",

                "MailUniversalDistributionGroup",
                "MailUniversalSecurityGroup",

                "DistributionGroup",
                "DynamicDistributionGroup"
            };

        public List<EmailAddress> Aliases { get; set; } = new List<EmailAddress>();
        public EmailAddress EmailAddress { get; set; }
        /// <summary>
        /// Raw field name and value pairs as read from the server; only used for the extended debug
        /// output.
        /// </summary>
        public Dictionary<string, string> Fields = new Dictionary<string, string>();

        public bool IsShared { get; set; }
        public string Name { get; set; }
        public string RecipientType { get; set; }
        public string SamAccountName { get; set; }
        public string UserPrincipalName { get; set; }

        /// <summary>
        /// To use when debugging a specific field.
        /// </summary>
        public string ToExtendedString()
        {
            // Sorted by key so output for two mailboxes can be compared line by line.
            return Fields
                .OrderBy(kv => kv.Key)
                .Select(kv => $"{kv.Key}: {kv.Value}")
                .Stringify("\n");
        }

        public string ToShortString()
        {
            return $"(exchange user => {EmailAddress} )";
        }
    }
}
