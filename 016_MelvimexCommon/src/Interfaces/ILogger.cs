using System;
using Melvimex.Accounts;
using Melvimex.Common.Types;

namespace Melvimex.Common.Interfaces
{
    /// <summary>
    /// The main purpose of this interface is to allow for easy substitution of log providers.
    /// You can freely peek at the current implementation and use it for reference, as it is pretty slim. 
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    [Obsolete("Use Microsoft.Extensions.Logging.ILogger instead.")]
    public interface ILogger
    {
        /// <summary>
        /// The last two parameters are filled in from the call site when omitted; passing them
        /// explicitly replaces that. New parameters belong before them, so existing calls still
        /// bind by position.
        /// </summary>
        void LogError(string message, Exception exception, Common.Types.ELogLevel level = ELogLevel.Info, INonPIAccount account = null, bool forceLog = false,
            [System.Runtime.CompilerServices.CallerMemberName] string callingMethod = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int callingFileLineNumber = 0);

        void LogException(Exception exception, ELogLevel level = ELogLevel.Info, INonPIAccount account = null, bool forceLog = false,
            [System.Runtime.CompilerServices.CallerMemberName] string callingMethod = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int callingFileLineNumber = 0);

        /// <summary>
        /// Unlike the other two methods, level has no default here, so every call must state it.
        /// </summary>
        void LogMessage(string message, ELogLevel level, INonPIAccount account = null, bool forceLog = false,
            [System.Runtime.CompilerServices.CallerMemberName] string callingMethod = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int callingFileLineNumber = 0);
    }
}
