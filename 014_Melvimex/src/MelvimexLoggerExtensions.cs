using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Melvimex.Accounts;

namespace Melvimex
{
    /// <summary>
    /// Logs an exception as an error, with the account it concerns carried in the log state under
    /// "Account" (where the API logging client looks for it).
    /// </summary>
    public static class MelvimexLoggerExtensions
    {
        public static void LogError(this ILogger logger, Exception exception, INonPIAccount account = null, string message = null)
        {
            var text = message ?? exception?.Message;
            var state = new Dictionary<string, object>
            {
                ["{OriginalFormat}"] = text
            };
            if (account != null)
            {
                state["Account"] = account;
            }

            logger.Log(LogLevel.Error, default(EventId), state, exception, (s, e) => text);
        }
    }
}
