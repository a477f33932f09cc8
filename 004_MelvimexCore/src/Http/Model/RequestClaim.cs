using System;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.Http;

namespace Melvimex.Core.Http.Model;

/// <summary>
/// Represents an API <see cref="Request"/> to an <see cref="ApiClient"/> using the given <see cref="ApiClient"/>
/// <see cref="Token"/>.
/// </summary>
/// <typeparam name="T">
/// The type of the Melvimex API <see cref="Response"/>.
/// </typeparam>
public class RequestClaim<T> where T : Response
{
  /// <summary>
  /// The action to execute on the <see cref="ApiClient"/>.
  /// </summary>
  public Func<ApiClient, Task<T>> RequestAction { get; }

  /// <summary>
  /// The token owner in use when performing the request.
  /// </summary>
  public ITokenOwner TokenOwner { get; }

  /// <summary>
  /// The <see cref="IHttpMiddlewareOptions"/>.
  /// </summary>
  public IHttpMiddlewareOptions? MiddlewareOptions { get; }

  /// <summary>
  /// Indicates whether the middleware has already been applied to the request.
  /// </summary>
  public bool MiddlewareApplied { get; set; }

  /// <summary>
  /// Creates a <see cref="RequestClaim{T}"/>.
  /// </summary>
  /// <param name="requestAction">The action to execute on the <see cref="ApiClient"/>.</param>
  /// <param name="tokenOwner">
  /// The <see cref="ITokenOwner"/> in use when performing the <see cref="RequestClaim{T}"/>.
  /// </param>
  public RequestClaim(Func<ApiClient, Task<T>> requestAction, ITokenOwner tokenOwner)
  {
    // The action is stored, not run; ApiService invokes it once per attempt, so it may execute up
    // to five times for one claim.
    this.RequestAction = requestAction;
    // Only this owner's AccessToken is read when the claim is sent, so a token refreshed on the
    // owner after construction is the one used.
    this.TokenOwner = tokenOwner;
  }

  /// <summary>
  /// Creates a <see cref="RequestClaim{T}"/>.
  /// </summary>
  /// <param name="requestAction">The action to execute on the <see cref="ApiClient"/>.</param>
  /// <param name="tokenOwner">
  /// The <see cref="ITokenOwner"/> in use when performing the <see cref="RequestClaim{T}"/>.
  /// </param>
  /// <param name="middlewareOptions">
  /// The <see cref="IHttpMiddlewareOptions"/> to use when performing the <see cref="RequestClaim{T}"/>.
  /// </param>
  public RequestClaim(Func<ApiClient, Task<T>> requestAction, ITokenOwner tokenOwner, IHttpMiddlewareOptions middlewareOptions)
    : this(requestAction, tokenOwner)
  {
    // When this is left null, middleware receives the claim with no options and must cope with
    // that.
    this.MiddlewareOptions = middlewareOptions;
  }
}
