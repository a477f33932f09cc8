/*
 * Combines two groups into one, field by field: each field takes the second group's value when it
 * is present (non-blank text, a non-empty list, a valid address) and otherwise the first group's
 * value, while IsActive is true if either group is active. Both source groups are kept so
 * ToExtendedString can print the merged result followed by each source.
 */
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Mergers
{
    internal class MergedGroup : Group
    {
        private readonly Group _first;
        private readonly Group _second;

        public MergedGroup(Group first, Group second)
        {
            Name = string.IsNullOrWhiteSpace(second.Name) ? first.Name : second.Name;
            // The chosen list is assigned, not copied, so the merged group and that source share
            // one list object.
            Members = second.Members != null && second.Members.Any() ? second.Members : first.Members;
            Aliases = second.Aliases != null && second.Aliases.Any() ? second.Aliases : first.Aliases;
            PrimaryEmailAddress = second.PrimaryEmailAddress != null && second.PrimaryEmailAddress.IsValid ? second.PrimaryEmailAddress : first.PrimaryEmailAddress;
            InternalId = string.IsNullOrWhiteSpace(second.InternalId) ? first.InternalId : second.InternalId;
            IsActive = first.IsActive || second.IsActive;
            OrganizationalUnitId = string.IsNullOrWhiteSpace(second.OrganizationalUnitId) ? first.OrganizationalUnitId : second.OrganizationalUnitId;

            _first = first;
            _second = second;
        }

        public override string ToExtendedString()
        {
            return base.ToExtendedString() + $"\n\nMerger of:\n{_first.ToExtendedString()}\n\n{_second.ToExtendedString()}";
        }
    }
}
