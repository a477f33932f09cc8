/*
 * Grant types; password, refresh_token and authorization_code match OAuth 2.0 grant_type strings,
 * while saml and delegate are additional values.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EGrantType
    {
        [EnumMember(Value = "password")]
        Password = 0,
        [EnumMember(Value = "refresh_token")]
        RefreshToken = 1,
        [EnumMember(Value = "authorization_code")]
        AuthorizationCode = 2,
        [EnumMember(Value = "saml")]
        Saml = 3,
        [EnumMember(Value = "delegate")]
        Delegate = 4
    }
}
