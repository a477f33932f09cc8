/*
 * Implements the legacy logger and analytics interfaces by forwarding each call to a logger
 * created from the injected factory. Every call makes a fresh logger whose category is the type
 * declaring the method one stack frame up, which is the caller of the facade method. Legacy levels
 * are shifted one step before logging. The account and any analytics data are passed on as the
 * template's arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using Melvimex.Accounts;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Internal
{
    /// <summary>
    /// Bridges the old Melvimex logger and analytics interfaces onto Microsoft.Extensions.Logging,
    /// so legacy callers keep working while output goes through the standard pipeline.
    /// </summary>
    [Obsolete("Use Microsoft.Extensions.Logging.ILogger instead.")]
    public class MelvimexLoggerFacade : Melvimex.Common.Interfaces.ILogger, IAnalytics
    {
        private readonly ILoggerFactory _loggerFactory;

        public MelvimexLoggerFacade(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }

        /// <summary>
        /// The logged text is the given message, not the exception's; the exception travels
        /// alongside it, and a null message passes through AsText unchanged.
        /// </summary>
        public void LogError(string message, Exception exception, ELogLevel level = ELogLevel.Debug, INonPIAccount account = null, bool forceLog = false, [CallerMemberName] string callingMethod = "", [CallerLineNumber] int callingFileLineNumber = 0) =>
            _loggerFactory
                .CreateLogger(new StackFrame(1).GetMethod().DeclaringType)
                .Log(TranslateLogLevel(level), exception, AsText(message), account, null);

        /// <summary>
        /// Uses the exception's Message as the text, so the exception must not be null.
        /// </summary>
        public void LogException(Exception exception, ELogLevel level = ELogLevel.Debug, INonPIAccount account = null, bool forceLog = false, [CallerMemberName] string callingMethod = "", [CallerLineNumber] int callingFileLineNumber = 0) =>
            _loggerFactory
                .CreateLogger(new StackFrame(1).GetMethod().DeclaringType)
                .Log(TranslateLogLevel(level), exception, AsText(exception.Message), account, null);

        public void LogMessage(string message, ELogLevel level, INonPIAccount account = null, bool forceLog = false, [CallerMemberName] string callingMethod = "", [CallerLineNumber] int callingFileLineNumber = 0) =>
            _loggerFactory
                .CreateLogger(new StackFrame(1).GetMethod().DeclaringType)
                .Log(TranslateLogLevel(level), null, AsText(message), account, null);

        /// <summary>
        /// Analytics events are always written at Information level under the name from
        /// GetAnalyticsEventName. An event with no name there is logged with an empty message.
        /// </summary>
        public void LogEvent(EAnalyticsEvents analyticsEvent, Dictionary<string, object> data = null, INonPIAccount account = null) =>
            _loggerFactory
                .CreateLogger(new StackFrame(1).GetMethod().DeclaringType)
                .Log(LogLevel.Information, null, AsText(GetAnalyticsEventName(analyticsEvent)), account, data);

        /// <summary>
        /// The texts go in the message template's slot: braces doubled, so that they are logged as written.
        /// </summary>
        private static string AsText(string text) => text?.Replace("{", "{{").Replace("}", "}}");

        private string GetAnalyticsEventName(EAnalyticsEvents analyticsEvent)
        {
            switch (analyticsEvent)
            {
                case EAnalyticsEvents.Startup:
                    return "plugin.analytics.startup";

                case EAnalyticsEvents.Timing:
                    return "plugin.analytics.timing";

                case EAnalyticsEvents.Sent:
                    return "plugin.analytics.sent";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Each legacy level moves up one step, so Verbose becomes Debug and Debug becomes
        /// Information. A value not listed maps to LogLevel.None, which standard providers never
        /// write.
        /// </summary>
        private LogLevel TranslateLogLevel(ELogLevel eLogLevel)
        {
            switch (eLogLevel)
            {
                case ELogLevel.Verbose:
                    return LogLevel.Debug;

                case ELogLevel.Debug:
                    return LogLevel.Information;

                case ELogLevel.Warning:
                    return LogLevel.Warning;

                case ELogLevel.Error:
                    return LogLevel.Error;

                case ELogLevel.Fatal:
                    return LogLevel.Critical;

                default:
                    return LogLevel.None;
            }
        }
    }
}
