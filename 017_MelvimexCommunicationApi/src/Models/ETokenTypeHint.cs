/*
 * Token type hints, serialized as access_token or refresh_token. AccessToken is 0, the default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum ETokenTypeHint
    {
        [EnumMember(Value = "access_token")]
        AccessToken,
        [EnumMember(Value = "refresh_token")]
        RefreshToken,
    }
}
