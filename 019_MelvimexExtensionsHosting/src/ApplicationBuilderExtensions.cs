using Microsoft.Extensions.DependencyInjection;

namespace Melvimex.Extensions.Hosting
{
    public static class ApplicationBuilderExtensions
    {
        /// <summary>
        /// Adds a middleware that is resolved from the request's services for each request.
        /// </summary>
        public static ApplicationBuilder UseMiddleware<TMiddleware>(this ApplicationBuilder app)
            where TMiddleware : IMiddleware
        {
            return app.Use(next => context => context.RequestServices.GetRequiredService<TMiddleware>().Invoke(context, next));
        }
    }
}
