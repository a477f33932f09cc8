using System;
using Microsoft.Extensions.Logging;
using Melvimex.Extensions.Hosting;

namespace Melvimex.Extensions.Logging
{
    /// <summary>
    /// Logs an exception thrown further down the chain as an error with the request's id, then
    /// lets it travel on to the caller.
    /// </summary>
    public class ExceptionLoggingMiddleware : IMiddleware
    {
        private readonly ILogger<ExceptionLoggingMiddleware> _logger;

        public ExceptionLoggingMiddleware(ILogger<ExceptionLoggingMiddleware> logger)
        {
            _logger = logger;
        }

        public void Invoke(RequestContext context, RequestDelegate next)
        {
            try
            {
                next(context);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Request {RequestId} failed: {Message}", context.RequestId, ex.Message);
                throw;
            }
        }
    }
}
