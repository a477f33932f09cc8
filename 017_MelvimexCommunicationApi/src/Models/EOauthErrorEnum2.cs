/*
 * Has the same six error codes in the same order as EOauthErrorEnum, so the shared members keep
 * equal numeric values 0 to 5, and a cast between the two types keeps them.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EOauthErrorEnum2
    {
        [EnumMember(Value = "invalid_request")]
        InvalidRequest,
        [EnumMember(Value = "invalid_client")]
        InvalidClient,
        [EnumMember(Value = "invalid_grant")]
        InvalidGrant,
        [EnumMember(Value = "unauthorized_client")]
        UnauthorizedClient,
        [EnumMember(Value = "unsupported_grant_type")]
        UnsupportedGrantType,
        [EnumMember(Value = "invalid_scope")]
        InvalidScope,
        /// <summary>
        /// This is the only extra member, with value 6, and it has no counterpart in
        /// EOauthErrorEnum.
        /// </summary>
        [EnumMember(Value = "unsupported_token_type")]
        UnsupportedTokenType
    }
}
