/*
 * Tracks whether the remote service is reachable by inspecting each HTTP request result and
 * updating a shared NetworkState. A successful result while disconnected marks the state
 * connected. While connected, a socket-level HttpRequestException or an ObjectDisposedException
 * marks it disconnected, and a TaskCanceledException triggers a version-endpoint probe whose
 * outcome becomes the state. Any failed result then produces a block of diagnostic debug logs, and
 * the result is passed on unchanged.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.Version;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.Core.Http.Model;
using Melvimex.Http;
using Melvimex.Internal.Network.Model;

namespace Melvimex.Internal.Network.Middleware;

public class NetworkStateMiddleware : IHttpMiddleware
{
    /// <summary>
    /// Shared connectivity flag, read and written on every Apply call; other code can observe
    /// changes through its property-changed notification.
    /// </summary>
    readonly NetworkState _networkState = null;
    /// <summary>
    /// Used only by CheckApiAccessAsync to build a client for the version probe.
    /// </summary>
    readonly Common.Interfaces.IApiClientFactory _apiClientFactory = null;
    readonly ILogger<NetworkStateMiddleware> _logger = null;

    public NetworkStateMiddleware(NetworkState networkState, Common.Interfaces.IApiClientFactory apiClientFactory, ILogger<NetworkStateMiddleware> logger)
    {
        _networkState = networkState ?? throw new ArgumentNullException(nameof(networkState));
        _apiClientFactory = apiClientFactory ?? throw new ArgumentNullException(nameof(apiClientFactory));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Each failure branch first requires IsConnected to be true, so failures while already
    /// disconnected change nothing. Once the state is false, only a non-failed result sets it back
    /// to true.
    /// </summary>
    public async Task<RequestResult<TResponse>> Apply<TResponse>(RequestResult<TResponse> requestResult, RequestClaim<TResponse> requestClaim) where TResponse : Response
    {
        if (_networkState.IsConnected == false && !requestResult.IsFailed)
        {
            _networkState.IsConnected = true;
            _logger.LogDebug("Network state is connected to Melvimex.");
        }
        else if (_networkState.IsConnected && requestResult.Exception is HttpRequestException exception && exception.InnerException is System.Net.WebException)
        {
            // A connection-level failure shows up as an HttpRequestException that wraps a
            // WebException, and that alone is taken as lost connectivity.
            _networkState.IsConnected = false;
            _logger.LogDebug(exception, "Network state is NOT connected to Melvimex.");
        }
        else if (_networkState.IsConnected && requestResult.Exception is ObjectDisposedException exceptionTask)
        {
            _networkState.IsConnected = false;
            _logger.LogDebug(exceptionTask, "Network state is NOT connected to Melvimex due to 'Task With Timeout' exception.");
        }
        else if (_networkState.IsConnected && requestResult.Exception is TaskCanceledException canceledException)
        {
            // A cancellation may be a timeout or a caller's cancel, so it does not decide the
            // state by itself; the probe's answer does. The probe is awaited inline, so returning
            // this result waits for an extra round trip.
            _networkState.IsConnected = await CheckApiAccessAsync();
            if (!_networkState.IsConnected)
            {
                _logger.LogDebug(canceledException, "Network state is NOT connected to Melvimex due to 'Task Canceled Exception' exception.");
            }
            else
            {
                _logger.LogDebug(canceledException, "Network state is connected to Melvimex but 'Task Canceled Exception' exception is thrown.");
            }
        }
        else if (_networkState.IsConnected && requestResult.IsFailed)
        {
            // Any other failure while connected is only logged, and IsConnected stays true.
            _logger.LogDebug(requestResult.Exception, "Network state is NOT connected to Melvimex due to an unhandled exception.");
        }

        // The diagnostic dump runs for every failed result, whichever branch above ran, and
        // reports the state after any update.
        if (requestResult?.IsFailed ?? false)
        {
            _logger.LogDebug($"NetworkStateMiddleware => {nameof(_networkState)}.{nameof(NetworkState.IsConnected)}: '{_networkState?.IsConnected}'");
            // Only HasValue is logged for each token, so the token values themselves never reach
            // the log.
            _logger.LogDebug($"NetworkStateMiddleware => {nameof(requestClaim)}.{nameof(RequestClaim<Response>.TokenOwner)}.{nameof(ITokenOwner.AccessToken)}: '{requestClaim?.TokenOwner?.AccessToken.HasValue}'");
            _logger.LogDebug($"NetworkStateMiddleware => {nameof(requestClaim)}.{nameof(RequestClaim<Response>.TokenOwner)}.{nameof(ITokenOwner.RefreshToken)}: '{requestClaim?.TokenOwner?.RefreshToken.HasValue}'");
            _logger.LogDebug($"NetworkStateMiddleware => {nameof(requestResult)}.{nameof(RequestResult<Response>.IsFailed)}: '{requestResult?.IsFailed}'");
            _logger.LogDebug($"NetworkStateMiddleware => {nameof(requestResult)}.{nameof(RequestResult<Response>.Exception)}: '{requestResult?.Exception?.Message}'");
            _logger.LogDebug($"NetworkStateMiddleware => {nameof(requestResult)}.InnerException: '{requestResult?.Exception?.InnerException?.Message}'");
            _logger.LogDebug($"NetworkStateMiddleware => {nameof(requestResult)}.{nameof(RequestResult<Response>.Response)}.{nameof(Response.StatusCode)}: '{requestResult?.Response?.StatusCode}'");
        }

        await Task.CompletedTask;

        // The request result is returned as received; this middleware changes only the shared
        // state and the logs.
        return requestResult;
    }

    /// <summary>
    /// Returns true only when the version GET answers OK with non-null content. Any exception from
    /// creating the client or sending the call is logged by its message and yields false.
    /// </summary>
    private async Task<bool> CheckApiAccessAsync()
    {
        try
        {
            // If the factory returns something other than ApiClient, the cast gives null and the
            // next line throws, which the catch turns into false.
            var apiClient = _apiClientFactory.Create() as ApiClient;
            var response = await apiClient.Version.Get();
            return response?.IsOK == true
                && response?.Content is not null;
        }
        catch (Exception exception)
        {
            _logger.LogDebug(exception.Message);
        }
        return false;
    }
}
