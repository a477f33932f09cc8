/*
 * Middleware contract: Invoke may call next to continue the pipeline.
 */
namespace Melvimex.Extensions.Hosting
{
    public interface IMiddleware
    {
        void Invoke(RequestContext context, RequestDelegate next);
    }
}
