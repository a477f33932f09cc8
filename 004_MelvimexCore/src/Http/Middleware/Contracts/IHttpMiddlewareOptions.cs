namespace Melvimex.Core.Http.Middleware.Contracts
{
    /// <summary>
    /// Options a <see cref="Model.RequestClaim{T}"/> hands to the HTTP middleware.
    /// </summary>
    public interface IHttpMiddlewareOptions
    {
        /// <summary>
        /// Whether the sign-in middleware is skipped for the request.
        /// </summary>
        bool BypassSignInMiddleware { get; }
    }
}
