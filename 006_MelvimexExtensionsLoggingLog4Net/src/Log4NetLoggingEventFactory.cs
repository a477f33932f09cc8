/*
 * Builds the log4net event for one logging call. The message is formatted, email-like text is
 * hashed, the level is translated, and scope data is copied into event properties. In Text mode
 * the formatter rewrites the message using caller details found in those properties, so the event
 * is built a second time around the new text. A null result tells Log4NetLogger to drop the call.
 */
namespace Melvimex.Extensions.Logging.Log4Net;

using log4net.Core;
using log4net.Util;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Melvimex.Extensions.Logging.Log4Net.Entities;

internal class Log4NetLoggingEventFactory
{
    protected const string DefaultScopeProperty = "scope";

    public LoggingEvent CreateLoggingEvent<TState>(
        in MessageCandidate<TState> messageCandidate,
        log4net.Core.ILogger logger,
        Log4NetLoggerProviderOptions options,
        IMessageFormatter messageFormatter,
        ISensitiveDataProcessor sensitiveDataProcessor,
        IExternalScopeProvider scopeProvider)
    {
        var message = messageCandidate.Formatter(messageCandidate.State, messageCandidate.Exception);
        message = sensitiveDataProcessor.Process(message);
        var logLevel = options.LogLevelTranslator.TranslateLogLevel(messageCandidate.LogLevel);

        // The && operator binds before ||, so this reads: level missing, or an empty message with
        // no exception. An empty message that carries an exception is still logged.
        if (logLevel == default
            || string.IsNullOrEmpty(message)
            && messageCandidate.Exception == default)
        {
            return default!;
        }

        LoggingEvent loggingEvent = CreateLoggingEvent(logger, logLevel, message, messageCandidate.Exception, scopeProvider);

        // The first event is needed because TryFormat reads caller properties from it. Csv mode
        // returns false, so that first event is kept unchanged.
        if (messageFormatter.TryFormat(message, loggingEvent, out string formattedMessage))
        {
            message = formattedMessage;
            loggingEvent = CreateLoggingEvent(logger, logLevel, message, messageCandidate.Exception, scopeProvider);
        }

        return loggingEvent;
    }

    private LoggingEvent CreateLoggingEvent(
        log4net.Core.ILogger logger,
        Level logLevel,
        string message,
        Exception ex,
        IExternalScopeProvider scopeProvider)
    {
        // log4net uses this type as the stack boundary when it resolves the caller location for
        // the event.
        Type loggerCaller = typeof(LoggerExtensions);
        var loggingEvent = new LoggingEvent(loggerCaller, logger.Repository, logger.Name, logLevel, message, ex);

        EnrichWithScopes(loggingEvent, scopeProvider);

        return loggingEvent;
    }

    protected virtual void EnrichWithScopes(
        LoggingEvent loggingEvent,
        IExternalScopeProvider scopeProvider) => scopeProvider.ForEachScope((scope, @event) =>
        {
            // Strings are tested first because a string is also IEnumerable and would otherwise be
            // walked character by character.
            if (scope is string)
            {
                // Each string scope is appended, with a space, to what earlier visited scopes
                // stored; "A" then "B" gives "A B".
                @event.Properties[DefaultScopeProperty] =
                    JoinOldAndNewValue(@event.Properties[DefaultScopeProperty] as string, scope.ToString()!);

                return;
            }

            // Key-value scopes become one property per key, and a later scope with the same key
            // overwrites the earlier value. Items of other types are skipped.
            if (scope is IEnumerable enumerable)
            {
                foreach (object enumerableItem in enumerable)
                {
                    if (enumerableItem is KeyValuePair<string, string> enumerableStringPair)
                    {
                        @event.Properties[enumerableStringPair.Key] = enumerableStringPair.Value;

                        continue;
                    }

                    if (enumerableItem is KeyValuePair<string, object> enumerableObjectPair)
                    {
                        @event.Properties[enumerableObjectPair.Key] = Convert.ToString(enumerableObjectPair.Value, CultureInfo.InvariantCulture);
                    }
                }

                return;
            }

            // Any other non-null scope is converted with the invariant culture and appended to the
            // same scope text.
            if (scope != null)
            {
                @event.Properties[DefaultScopeProperty] =
                    JoinOldAndNewValue(@event.Properties[DefaultScopeProperty] as string,
                        Convert.ToString(scope, CultureInfo.InvariantCulture));
            }
        }, loggingEvent);

    private static string JoinOldAndNewValue(string? previousValue, string newValue)
    {
        if (!string.IsNullOrEmpty(previousValue))
        {
            return previousValue + " " + newValue;
        }

        return newValue;
    }
}
