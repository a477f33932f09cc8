/*
 * Abstract base record for a synced resource. It holds the resource's identity, addresses, unit
 * path and a log of errors, and renders them as log strings. Every text filter and string form
 * below reads these same properties. Subclasses must supply ToString and can widen Filter and
 * ToExtendedString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.Worker.DataModel
{
    public abstract class Resource : IFilter, IToStringEx
    {
        #region Fields

        /// <summary>
        /// Callers add errors through the Errors property, which returns this same list, so
        /// ErrorString, IsBlocked and ToExtendedString see them at once.
        /// </summary>
        private readonly List<ProgressResourceErrorLogData> _errors = new List<ProgressResourceErrorLogData>();

        private string _organizationalUnitId;

        #endregion

        #region Properties

        public List<EmailAddress> Aliases { get; set; }

        /// <summary>
        /// Gives the alias count padded to five digits, followed by the sorted canonical aliases.
        /// An ordinal string compare therefore orders first by count, then by content.
        /// </summary>
        public string AliasesSortable => SortableList(Aliases?.Select(e => e.Canonical));

        /// <summary>
        /// A null alias list counts as empty. The primary address is always appended last, even
        /// when it is null.
        /// </summary>
        public IEnumerable<EmailAddress> AllMailAddresses => (Aliases ?? new List<EmailAddress>()).Append(PrimaryEmailAddress);
        public List<ProgressResourceErrorLogData> Errors => _errors;

        public string ErrorString => _errors
                                    .Select(e => e.Message)
                                    .Distinct()
                                    .Stringify("\n");

        public string InternalId { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Three states: null when no error was logged, true if any logged error blocks the
        /// resource, and false otherwise.
        /// </summary>
        public bool? IsBlocked => _errors.Any() ? _errors.Any(e => e.IsBlockingResource) : (bool?)null;

        public string Name { get; set; }

        public string OrganizationalUnitId
        {
            // An unset, empty or whitespace value reads back as "/", so this getter never returns
            // null.
            get => string.IsNullOrWhiteSpace(_organizationalUnitId) ? "/" : _organizationalUnitId;
            // Stored trimmed and lower-cased, so differences in case or padding from the input do
            // not create distinct units.
            set => _organizationalUnitId = value?.Trim()?.ToLowerInvariant();
        }

        public EmailAddress PrimaryEmailAddress { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// A case-insensitive substring match over unit path, internal id, primary address, aliases
        /// and name. Since an unset unit reads as "/", the filter "/" matches every such resource.
        /// </summary>
        public virtual bool Filter(string filterValue)
        {
            return (OrganizationalUnitId?.Contains(filterValue, StringComparison.OrdinalIgnoreCase) ?? false) ||
                   (InternalId?.Contains(filterValue, StringComparison.OrdinalIgnoreCase) ?? false) ||
                   (PrimaryEmailAddress?.Canonical?.Contains(filterValue, StringComparison.OrdinalIgnoreCase) ?? false) ||
                   (Aliases?.Any(e => e.Canonical.Contains(filterValue, StringComparison.OrdinalIgnoreCase)) ?? false) ||
                   (Name?.Contains(filterValue, StringComparison.OrdinalIgnoreCase) ?? false);
        }

        public abstract override string ToString();

        public virtual string ToExtendedString()
        {
            return "InternalId: " + (InternalId ?? "<null>") +
                   "\nPrimaryEmailAddress: " + (PrimaryEmailAddress?.Original ?? "<null>") +
                   "\nName: " + (Name ?? "<null>") +
                   $"\nIsActive: {IsActive}" +
                   "\nOrganizationalUnitId: " + (OrganizationalUnitId ?? "<null>") +
                   "\nAliases: " + (Aliases?.Select(a => a.Original)?.Stringify(", ") ?? "<null>") +
                   $"{(_errors.Any() ? "\nErrors: " + _errors.Select(e => e.Message).Distinct().Stringify(", ") : string.Empty)}";
        }

        public string ToShortString()
        {
            return PrimaryEmailAddress?.Canonical ?? "<null>";
        }

        /// <summary>
        /// Example: aliases "b@x" and "a@x" give "00002a@x,b@x". A null input gives "00000" alone,
        /// because the null-conditional call yields null, which interpolates as nothing.
        /// </summary>
        protected string SortableList(IEnumerable<string> input)
        {
            return $"{(input != null ? input.Count() : 0):00000}{input?.OrderBy(x => x).Stringify(",")}";
        }

        #endregion
    }
}
