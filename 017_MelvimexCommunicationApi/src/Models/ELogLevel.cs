/*
 * Log levels serialized as uppercase strings, numbered from TRACE 0 to FATAL 5 so that a larger
 * number means a more severe level.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum ELogLevel
    {
        [EnumMember(Value = "TRACE")]
        TRACE = 0,
        [EnumMember(Value = "DEBUG")]
        DEBUG = 1,
        [EnumMember(Value = "INFO")]
        INFO = 2,
        [EnumMember(Value = "WARN")]
        WARN = 3,
        [EnumMember(Value = "ERROR")]
        ERROR = 4,
        [EnumMember(Value = "FATAL")]
        FATAL = 5
    }
}
