/*
 * Represents a group loaded from LDAP that keeps its raw LDAP entry and appends that entry's CN,
 * DN, SN and every attribute to the extended text description.
 */
namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    using System.Linq;
    using Melvimex.Synctool.Worker.DataModel;
    using Melvimex.Synctool.Worker.Extensions;

    /// <summary>
    ///     LDAP group.
    /// </summary>
    public class LDAPGroup : Group, ILDAPResource
    {
        public LDAPObject OriginalObject { get; set; }

        public override string ToExtendedString()
        {
            // Attribute lines are sorted as whole strings, which orders them by key since each
            // starts with the same prefix; e.g. keys mail and cn print cn first. Without
            // OriginalObject the attribute part is null and adds nothing.
            var output = base.ToExtendedString() + "\nLDAP Attributes:\n" +
                         "\tCN: " + (this.OriginalObject?.Cn ?? "<null>") + "\n" +
                         "\tDN: " + (this.OriginalObject?.Dn ?? "<null>") + "\n" +
                         "\tSN: " + (this.OriginalObject?.Sn ?? "<null>") + this.OriginalObject?.Attributes
                             ?.Select(
                                 a => "\n\t" + a.Key + ": " + (a.Value?.Stringify(", ") ?? "<null>"))
                             ?.OrderBy(a => a)
                             ?.Stringify("");

            return output;
        }
    }
}
