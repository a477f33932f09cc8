/*
 * Turns one PowerShell result describing an Exchange recipient into a mailbox record and renders
 * it as text. Create first copies every non-null property into Fields as a string. It then takes
 * the name, recipient type, SAM account name and user principal name from those fields, the
 * primary address from PrimarySmtpAddress and the aliases from EmailAddresses. It marks the record
 * shared when the recipient type is in the shared-type list.
 */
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
        /// A recipient type that exactly matches an entry, group types included, sets IsShared;
        /// List.Contains uses default string equality, so the match is case-sensitive.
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
        public Dictionary<string, string> Fields = new Dictionary<string, string>();

        public bool IsShared { get; set; }
        public string Name { get; set; }
        public string RecipientType { get; set; }
        public string SamAccountName { get; set; }
        public string UserPrincipalName { get; set; }

        /// <summary>
        /// Kept in Fields like every other property read from PowerShell.
        /// </summary>
        public string DistinguishedName => Fields.Get(nameof(DistinguishedName));

        /// <summary>
        /// Reads a mailbox or group from a PowerShell result: every property goes into Fields,
        /// the primary SMTP address becomes EmailAddress and the other "smtp:" addresses the
        /// aliases.
        /// </summary>
        public static ExchangeMailBox Create(System.Management.Automation.PSObject pso)
        {
            // When a property name repeats, the first value is kept; null values are dropped, so a
            // missing key means the property was absent or null.
            var fields = pso.Properties.Where(p => p.Value != null)
                .GroupBy(p => p.Name).ToDictionary(g => g.Key, g => g.First().Value.ToString());
            // The detailed type is preferred, with a fallback to RecipientType when it is absent.
            var recipientType = fields.Get("RecipientTypeDetails") ?? fields.Get("RecipientType");
            // The addresses are read from the raw property rather than from Fields, whose single
            // string per property would not list them one by one; a missing or non-enumerable
            // value yields an empty list.
            var addresses = (pso.Properties["EmailAddresses"]?.Value as System.Collections.IEnumerable)?.Cast<object>()
                .Select(a => a?.ToString()).WhereNotNull().ToList() ?? new List<string>();
            return new ExchangeMailBox
            {
                Fields = fields,
                Name = fields.Get("DisplayName") ?? fields.Get("Name"),
                RecipientType = recipientType,
                SamAccountName = fields.Get("SamAccountName"),
                UserPrincipalName = fields.Get("UserPrincipalName"),
                EmailAddress = new EmailAddress(fields.Get("PrimarySmtpAddress")),
                Aliases = addresses.Where(a => a.StartsWith("smtp:")).Select(a => new EmailAddress(a.Substring(5))).ToList(),
                IsShared = recipientType != null && DefaultSharedBoxTypes.Contains(recipientType)
            };
        }

        /// <summary>
        /// To use when debugging a specific field.
        /// </summary>
        public string ToExtendedString()
        {
            // Sorting by key gives the same output whatever order PowerShell returned the
            // properties in.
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
