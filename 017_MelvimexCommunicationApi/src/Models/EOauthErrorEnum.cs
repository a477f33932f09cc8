/*
 * Holds the OAuth 2.0 error codes as snake_case strings. Members take the implicit values 0 to 5
 * in declaration order, so reordering them changes any numeric form.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EOauthErrorEnum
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
    }
}
