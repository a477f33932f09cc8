/*
 * The synchronous signature of each pipeline step, taking only the request context.
 */
namespace Melvimex.Extensions.Hosting
{
    public delegate void RequestDelegate(RequestContext context);
}
