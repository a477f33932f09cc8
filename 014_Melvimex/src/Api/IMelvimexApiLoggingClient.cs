/*
 * Sends LoggingEvent objects and is IDisposable, so callers dispose it when they are done.
 */
using System;
using Melvimex.Extensions.Logging;

namespace Melvimex.Api
{
    public interface IMelvimexApiLoggingClient : IDisposable
    {
        void Send(LoggingEvent loggingEvent);
    }
}
