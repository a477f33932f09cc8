/*
 * Controls what a sync may change: adding, updating and disabling users and groups, with per-field
 * exception sets for updates. The static methods return fresh default exception lists. The
 * exception sets themselves start empty, so the defaults apply only when a caller copies them in.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    public class UpdateSettings
    {
        /// <summary>
        /// Returns a new six-name list on each call.
        /// </summary>
        public static List<string> GetDefaultGroupExceptions()
        {
            return new List<string>()
            {
                "Members",
                "Aliases",
                "IsActive",
                "Name",
                "OrganizationalUnitId",
                "PrimaryEmailAddress"
            };
        }

        /// <summary>
        /// Same as the group list minus Members, plus Delegates and PhoneNumber, for seven names in
        /// all.
        /// </summary>
        public static List<string> GetDefaultUserExceptions()
        {
            return new List<string>()
            {
                "Delegates",
                "PhoneNumber",
                "Aliases",
                "IsActive",
                "Name",
                "OrganizationalUnitId",
                "PrimaryEmailAddress"
            };
        }

        public bool AddGroups { get; set; }

        public bool AddUsers { get; set; }
        /// <summary>
        /// XmlIgnore means this flag and the other ignored flags are never stored, so each load
        /// leaves them false.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.DefaultValue(false)]
        public bool DeleteDisabledGroups { get; set; }

        [XmlIgnore]
        [System.ComponentModel.DefaultValue(false)]
        public bool DeleteDisabledUsers { get; set; }

        public bool DisableGroups { get; set; }

        public bool DisableUsers { get; set; }

        [XmlIgnore]
        [System.ComponentModel.DefaultValue(false)]
        public bool MergeGuestAliases { get; set; }

        public bool NoSSOLogin { get; set; }

        /// <summary>
        /// Starts true; the element is written only when false.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool OnlyDeleteMissing { get; set; } = true;

        public bool UpdateGroups { get; set; }

        public HashSet<string> UpdateGroupExceptions { get; set; } = new HashSet<string>();

        public bool UpdateUsers { get; set; }

        public HashSet<string> UpdateUserExceptions { get; set; } = new HashSet<string>();

        [XmlIgnore]
        [System.ComponentModel.DefaultValue(false)]
        public bool UpdateUserSecrets { get; set; }
    }
}
