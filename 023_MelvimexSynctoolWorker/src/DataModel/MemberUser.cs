/*
 * A Resource whose ToString shows only its original primary email address.
 */
using Melvimex.Synctool.Worker.Extensions;


namespace Melvimex.Synctool.Worker.DataModel
{
    public class MemberUser : Resource
    {
        public override string ToString() => $"(member => e:{this.PrimaryEmailAddress?.Original ?? "<null>"})";
    }
}
