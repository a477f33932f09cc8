/*
 * Invite eligibility outcomes serialized as camel-case strings; four invalid reasons come first,
 * then two valid ones, then three more invalid reasons numbered 6 to 8.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EAccountInviteEligible
    {
        [EnumMember(Value = "invalidBecauseAdmin")]
        InvalidBecauseAdmin = 0,
        [EnumMember(Value = "invalidBecauseDomainClaimed")]
        InvalidBecauseDomainClaimed = 1,
        [EnumMember(Value = "invalidBecauseFunctional")]
        InvalidBecauseFunctional = 2,
        [EnumMember(Value = "invalidBecauseSuspended")]
        InvalidBecauseSuspended = 3,
        /// <summary>
        /// Valid and ValidRegistered are the only members whose names do not start with Invalid.
        /// </summary>
        [EnumMember(Value = "valid")]
        Valid = 4,
        [EnumMember(Value = "validRegistered")]
        ValidRegistered = 5,
        [EnumMember(Value = "invalidAlreadyMember")]
        InvalidAlreadyMember = 6,
        [EnumMember(Value = "invalidTokenExpired")]
        InvalidTokenExpired = 7,
        [EnumMember(Value = "invalidOrganizationCantInvite")]
        InvalidOrganizationCantInvite = 8
    }
}
