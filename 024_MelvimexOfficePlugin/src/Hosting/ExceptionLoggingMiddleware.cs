using System;
using Microsoft.Extensions.Logging;
using Melvimex.Extensions.Hosting;

namespace Melvimex.Extensions.Logging
{
    /// <summary>
    /// Logs an error that escapes a request run through the application host, then passes it on.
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
                _logger.LogError(ex, message: $"Request {context.RequestId} failed: {ex.Message}");
                throw;
            }
        }
    }
}
