using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.Core.Http.Model;

namespace Melvimex.Core.Http.Middleware;

/// <summary>
/// Manages the execution of HTTP middleware for processing HTTP requests in a stack-based manner.
/// </summary>
public class HttpMiddlewareManager : IHttpMiddlewareManager
{
  // Stack to hold registered middleware
  private readonly Stack<IHttpMiddleware> _middlewareStack = new();

  /// <summary>
  /// Registers the provided middleware into the middleware stack.
  /// </summary>
  /// <param name="middleware">The middleware to register.</param>
  public void Register(IHttpMiddleware middleware)
  {
    // Push puts the newest middleware on top, and enumeration of a Stack runs top first, so the
    // last registered middleware applies first.
    this._middlewareStack.Push(middleware);
  }

  /// <summary>
  /// Applies all registered middleware in the middleware stack to the API services.
  /// </summary>
  /// <returns>A task that represents the asynchronous operation.</returns>
  public async Task<RequestResult<T>> Apply<T>(RequestResult<T> requestResult, RequestClaim<T> requestClaim) where T : Response
  {
    // One-time-only toggling the MiddlewareApplied flag
    requestClaim.MiddlewareApplied = true;

    // Each middleware receives the previous one's result and may replace it; the final returned
    // value wins.
    foreach (IHttpMiddleware middleware in this._middlewareStack)
    {
      // Middleware that sends its own request through ApiService with this same claim skips the
      // stack again because the flag is already set.
      requestResult = await middleware.Apply<T>(requestResult, requestClaim);
    }
    return requestResult;
  }
}
