#region

using Melvimex.Extensions;
using Melvimex.Core.Http.Middleware.Contracts;

#endregion

namespace Melvimex.Core.Account.Middleware
{
    /// <summary>
    /// Options for the HTTP middleware pipeline.
    /// </summary>
    public class HttpMiddlewareOptions : IHttpMiddlewareOptions
    {
        #region Properties
        /// <summary>
        /// Gets or sets whether the authentication features is bypassed.
        /// </summary>
        public bool BypassSignInMiddleware { get; set; }
        #endregion
    }
}
