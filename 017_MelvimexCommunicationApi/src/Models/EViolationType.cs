/*
 * Kinds of rule violation, each serialized as a camelCase string. Values 0 to 7 follow declaration
 * order, and AccessRights, value 0, is the default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EViolationType
    {
        [EnumMember(Value = "accessRights")]
        AccessRights,
        [EnumMember(Value = "bccRecipients")]
        BccRecipients,
        /// <summary>
        /// filesToRecipients and files are separate members with separate strings, values 2 and 3.
        /// </summary>
        [EnumMember(Value = "filesToRecipients")]
        FilesToRecipients,
        [EnumMember(Value = "files")]
        Files,
        [EnumMember(Value = "toRecipients")]
        ToRecipients,
        [EnumMember(Value = "trustedRecipients")]
        TrustedRecipients,
        [EnumMember(Value = "unsecuredRecipients")]
        UnsecuredRecipients,
        [EnumMember(Value = "withTransport")]
        WithTransport,
    }
}
