/*
 * Mailbox names for domain verification aliases, serialized as lowercase strings and alphabetical
 * from Admin 0 to Webmaster 4.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EDomainVerificationEmailAliasType
    {
        [EnumMember(Value = "admin")]
        Admin = 0,
        [EnumMember(Value = "administrator")]
        Administrator = 1,
        [EnumMember(Value = "hostmaster")]
        Hostmaster = 2,
        [EnumMember(Value = "postmaster")]
        Postmaster = 3,
        [EnumMember(Value = "webmaster")]
        Webmaster = 4
    }
}
