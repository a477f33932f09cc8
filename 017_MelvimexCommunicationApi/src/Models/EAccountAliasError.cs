/*
 * Alias error kinds, serialized as camel-case strings and numbered from 0 in declared order.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EAccountAliasError
    {
        [EnumMember(Value = "aliasAlreadyTaken")]
        AliasAlreadyTaken = 0,
        [EnumMember(Value = "requiresAccountMerge")]
        RequiresAccountMerge = 1,
        [EnumMember(Value = "requiresGuestMerge")]
        RequiresGuestMerge = 2
    }
}
