using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// Response type.
    /// </summary>
    public enum EResponseType
    {
        /// <summary>
        /// Token.
        /// </summary>
        [EnumMember(Value = "token")]
        Token,

        /// <summary>
        /// Code.
        /// </summary>
        [EnumMember(Value = "code")]
        Code,
    }
}
