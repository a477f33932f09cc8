/*
 * A user resource that adds delegates, a phone number, a password and an SSO account key to the
 * base record. It widens text filtering to delegates and phone, and appends the new fields to the
 * extended string form.
 */
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.Worker.DataModel
{
    public class User : Resource
    {
        #region Properties

        public List<EmailAddress> Delegates { get; set; }

        /// <summary>
        /// Same count-prefixed, sorted form as AliasesSortable. For example, no delegates gives
        /// "00000".
        /// </summary>
        public string DelegatesSortable => SortableList(Delegates?.Select(e => e.Canonical));

        public string Password { get; set; }

        public PhoneNumber PhoneNumber { get; set; }

        public string SsoAccountKey { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// First tries the base fields, then delegates' canonical addresses, then the phone
        /// number's canonical form, all case-insensitive.
        /// </summary>
        public override bool Filter(string filterValue)
        {
            return base.Filter(filterValue) ||
                (Delegates?.Any(d => d.Canonical.Contains(filterValue, System.StringComparison.OrdinalIgnoreCase)) ?? false) ||
                (PhoneNumber?.Canonical?.Contains(filterValue, System.StringComparison.OrdinalIgnoreCase) ?? false);
        }

        public override string ToExtendedString()
        {
            return base.ToExtendedString() +
                   "\nDelegates: " + (Delegates?.Select(a => a.Original)?.Stringify(", ") ?? "<null>") +
                   "\nPhoneNumber: " + (PhoneNumber?.Original ?? "<null>") +
                   "\nPassword: " + (Password == null ? "<null>" : "********") +
                   "\nSsoAccountKey: " + (SsoAccountKey ?? "<null>");
        }

        public override string ToString()
        {
            // Shows only the canonical primary address, so two users that share it print
            // identically.
            return "(user => e: " + (PrimaryEmailAddress?.Canonical ?? "<null>") + ")";
        }

        #endregion
    }
}
