using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.Log;
using Melvimex.Communication.Api.Resources.Version;
using Melvimex.Core.Http.Exception;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.Core.Http.Model;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;

namespace Melvimex.Core.Http.Service;

public class ApiService : IApiService
{
  /// <summary>
  /// Fixed one-second pause between attempts, with no backoff.
  /// </summary>
  private static TimeSpan _retryInterval = System.TimeSpan.FromSeconds(1);
  /// <summary>
  /// Only these status codes cause another attempt; every other code, including 4xx, is returned to
  /// the caller as is.
  /// </summary>
  private static readonly List<HttpStatusCode> _statusCodesForRetry =
  [
      HttpStatusCode.GatewayTimeout,          // 504
      HttpStatusCode.BadGateway,              // 502
      HttpStatusCode.InternalServerError,     // 500
      HttpStatusCode.RequestTimeout,          // 408
      HttpStatusCode.ServiceUnavailable       // 503
  ];

  /// <summary>
  /// Up to five attempts in total, so at most four pauses, about four seconds of delay.
  /// </summary>
  private const int MaxRetryCount = 5;
  private readonly IApiClientFactory _apiClientFactory;
  private readonly IHttpMiddlewareManager _middlewareManager;
  /// <summary>
  /// Fixed for the instance so every log line from one ApiService can be grouped by this prefix.
  /// </summary>
  private Guid _instanceId;
  /// <summary>
  /// Set by Disable; from then on every request fails before it is sent.
  /// </summary>
  private volatile bool _disabled;

  public ApiService(IApiClientFactory apiClientFactory, IHttpMiddlewareManager middlewareManager)
  {
    this._apiClientFactory = apiClientFactory;
    this._middlewareManager = middlewareManager;
    this._instanceId = Guid.NewGuid();
  }

  public void Disable()
  {
    this._disabled = true;
  }

  public async Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction) where T : Response
  {
    // The default Token is passed here, so the call has no usable access token.
    T response = await Request(requestAction, default(Token));
    return response;
  }

  public async Task<RequestResult<T>> Request<T>(RequestClaim<T> requestClaim) where T : Response
  {
    RequestResult<T> requestResult;

    try
    {
      // Exceptions are captured in the result instead of thrown, so middleware sees failures as
      // well as successes.
      var response = await Request(requestClaim.RequestAction, requestClaim.TokenOwner.AccessToken);
      requestResult = new RequestResult<T>(response);
    }
    catch (System.Exception exception)
    {
      requestResult = new RequestResult<T>(exception);
    }

    // If the middleware has already been applied to the request, return the response.
    if (requestClaim.MiddlewareApplied)
    {
      MelvimexCore.Get<ILogger>().LogMessage("ApiService => Request => MiddlewareApplied  is True", Common.Types.ELogLevel.Info);
      return requestResult;
    }

    // Middleware runs once per claim; the flag it sets stops nested requests using this claim from
    // running it again.
    var middlewareResult = await this._middlewareManager.Apply(requestResult, requestClaim);
    return middlewareResult;
  }

  public async Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, ITokenOwner tokenOwner) where T : Response
  {
    // A null owner falls back to the token-less overload and bypasses middleware.
    if (tokenOwner == null)
    {
      return await Request(requestAction);
    }

    var requestResult = await Request(new RequestClaim<T>(requestAction, tokenOwner));

    if (!requestResult.IsFailed)
    {
      return requestResult.Response!;
    }

    // Rethrowing here resets the stack trace of the captured exception.
    throw requestResult.Exception!;
  }

  /// <summary>
  /// Execute a <see cref="Request"/> to an <see cref="ApiClient"/> with the given access <see cref="Token"/>.
  /// </summary>
  /// <typeparam name="T">
  /// The type of the Melvimex API <see cref="Response"/> must be a class that inherits <see cref="Response"/>.
  /// </typeparam>
  /// <param name="requestAction">The action to execute on the <see cref="ApiClient"/>.</param>
  /// <param name="token">The <see cref="Token"/></param>
  /// <returns>The <see cref="Response"/>.</returns>
  /// <remarks>
  /// It will throw the orginal <see cref="System.Exception"/> from the Melvimex API client. It will also log the original <see cref="System.Exception"/>.
  /// </remarks>
  public async Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, Token accessToken) where T : Response
  {
    // Instance id plus a per-call id lets all lines of one call, across its retries, be matched
    // up.
    var processId = $"{this._instanceId} | {Guid.NewGuid()}";
    if (this._disabled)
    {
      throw new System.InvalidOperationException("The API service is disabled: this version is no longer supported.");
    }

    MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => Start  => {typeof(T)}", Common.Types.ELogLevel.Info);

    try
    {
      int retryCount = 0;
      // Indicates if the request is for a log, which should not be retried since it would cause an infinite loop.
      var isLogApi = typeof(T) == typeof(PostResponse);
      System.Exception? exception = null;
      T response = null!;

      while (retryCount < MaxRetryCount)
      {
        try
        {
          if (retryCount != 0)
          {
            // No delay before the first attempt; later attempts wait one interval each.
            await Task.Delay(_retryInterval);
          }

          // A new client is created on every attempt, so no state carries between retries.
          var apiClient = (ApiClient)_apiClientFactory.Create();

          // It will throw an exception if the apiClient could not be instantiated.
          apiClient.OAuthAccessToken = accessToken.Value;

          // If any Melvimex.Api related exception occurs, a ApiException is thrown
          // If a deserialization error occurs, a SerializationException is thrown based on JsonSerializationException
          response = await requestAction(apiClient);

          // A null response is treated as a failure and goes through the same retry path as an
          // exception.
          if (response == null)
          {
            MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => Retry Count: {retryCount} => Null Response", Common.Types.ELogLevel.Info);
            throw new System.InvalidOperationException("Response should not be null.");
          }

          if (!_statusCodesForRetry.Contains(response.StatusCode))
          {
            MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => Retry Count: {retryCount} => Acceptable Response: {response.StatusCode}", Common.Types.ELogLevel.Info);
            return response;
          }

          // A retryable status falls through and loops; if all attempts end this way, the last
          // retryable response is returned below.
          MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => Retry Count: {retryCount} => Bad Response: {response.StatusCode}", Common.Types.ELogLevel.Warning);
        }
        catch (System.InvalidOperationException ex) when (!isLogApi)
        {
          // Other InvalidOperationExceptions, including the null-response one, are kept and
          // retried.
          exception = ex;

          // The is an additional check to prevent unnecessary logging.
          if (ex.Message.Equals("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)"))
          {
            MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => Retry Count: {retryCount} => Not (yet) authenticated", Common.Types.ELogLevel.Info);
            throw;
          }
          else
          {
            MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => Retry Count: {retryCount} => {ex?.GetType()?.Name}: {ex?.Message} {ex?.InnerException?.Message} {ex?.StackTrace}", Common.Types.ELogLevel.Warning);
          }
        }
        catch (System.Threading.Tasks.TaskCanceledException ex) when (!isLogApi) // or inner exception == System.TimeoutException
        {
          // An extra check is required when running under MFA, MFA freezes the application, this will occur always after running for a long while (10+ minutes).
          MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => Retry Count: {retryCount} => {ex?.GetType()?.Name}: {ex?.Message} {ex?.InnerException?.Message} {ex?.StackTrace}", Common.Types.ELogLevel.Warning);

          // Let's check if the API is still accessible.
          var apiAccessible = await CheckApiAccessAsync(processId);

          // If the API answers the version check, the timeout is treated as real and rethrown
          // without retry; otherwise it is retried.
          if (apiAccessible)
          {
            throw;
          }

          exception = ex;
        }
        catch (System.Exception ex)
        {
          exception = ex;
          MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => Retry Count: {retryCount} => {ex?.GetType()?.Name}: {ex?.Message} {ex?.InnerException?.Message} {ex?.StackTrace}", Common.Types.ELogLevel.Warning);
        }

        // For log posts the first failure ends the loop, since their filtered catches never match
        // and fall to the general catch.
        if (isLogApi)
        {
          break;
        }

        retryCount++;
      }

      // A response from a retryable status is returned in preference to any stored exception.
      if (response != null)
      {
        return response;
      }

      if (exception != null)
      {
        // Otherwise, the exception will be:
        // System.Net.Http.HttpRequestException: An error occurred while sending the request. ---> System.TimeoutException: The operation has timed out. at System.Net.Http....
        throw exception;
      }

      // Reached only if no attempt stored a response or exception.
      throw new System.InvalidOperationException("ApiService => " + processId + " => Request Failed => Unknown reason.");
    }
    catch (System.Exception ex)
    {
      // Every failure path, including the rethrows above, is logged once here before leaving.
      MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => Request Failed => {ex?.GetType()?.Name}: {ex?.Message} {ex?.InnerException?.Message} {ex?.StackTrace}", Common.Types.ELogLevel.Error);
      throw;
    }
    finally
    {
      MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => Finish => {typeof(T)}", Common.Types.ELogLevel.Info);
    }
  }

  private async Task<bool> CheckApiAccessAsync(string processId)
  {
    try
    {
      // A failure creating or calling the client is caught below and reported as not accessible.
      var apiClient = _apiClientFactory.Create() as ApiClient;

      GetResponse result = await apiClient!.Version.Get();
      // Accessible only when the call is OK and returns content.
      var apiAccessible = result?.IsOK == true && result?.Content != null;

      MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => CheckApiAccess => Result => {apiAccessible}", Common.Types.ELogLevel.Info);
      return apiAccessible;
    }
    catch (System.Exception ex)
    {
      MelvimexCore.Get<ILogger>().LogMessage($"ApiService => {processId} => CheckApiAccess => Throw Exception => {ex?.GetType()?.Name}: {ex?.Message} {ex?.InnerException?.Message} {ex?.StackTrace}", Common.Types.ELogLevel.Error);
    }

    return false;
  }
}
