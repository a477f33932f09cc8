/*
 * A Resource that holds other Resources as members, and extends the base filtering, extended text
 * and sort key to cover those members.
 */
using System.Collections.Generic;
using System.Linq;

using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.Worker.DataModel
{
    public class Group : Resource
    {
        public string MembersSortable => SortableList(this.Members?.Select(e => e.PrimaryEmailAddress?.Canonical));

        public List<Resource> Members { get; set; } = new List<Resource>();

        /// <summary>
        /// A null member list counts as no member match.
        /// </summary>
        public override bool Filter(string filterValue) => base.Filter(filterValue) || (this.Members?.Any(d => d.Filter(filterValue)) ?? false);

        /// <summary>
        /// Each member is shown by its original email address, or by its InternalId when it has
        /// none. Members with neither are dropped.
        /// </summary>
        public override string ToExtendedString() => base.ToExtendedString() + $"\nMembers: {Members?.Select(a => a.PrimaryEmailAddress?.Original ?? a.InternalId).WhereNotNull().Stringify(", ") ?? "<null>"}";

        public override string ToString() => $"(group => e:{this.PrimaryEmailAddress?.Canonical ?? "<null>"} id:{this.InternalId})";
    }
}
