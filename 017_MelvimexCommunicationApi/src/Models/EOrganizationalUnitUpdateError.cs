/*
 * Keys for organizational-unit update errors, serialized as the camelCase strings name and
 * scimIdentifier.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EOrganizationalUnitUpdateError
    {
        [EnumMember(Value = "name")]
        Name,
        [EnumMember(Value = "scimIdentifier")]
        ScimIdentifier,
    }
}
