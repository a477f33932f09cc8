/*
 * Fetches and uploads the signature held at api/v1/user-signature. Get reads it, and Post sends
 * raw bytes from a caller's stream. Both methods take the bearer token from the ApiClient, add any
 * extra headers, pick a cancellation token, send through SignClient, and wrap the reply without
 * reading its body. Neither method takes an id, so the path is always the same.
 */
namespace Melvimex.Communication.Sign.Resources.UserSignature;

using Api;
using Api.Base;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;

public class UserSignatureResourceType
{
    private readonly ApiClient _proxy;

    internal UserSignatureResourceType(ApiClient proxy)
    {
        _proxy = proxy;
    }

    /// <summary>
    /// Takes only the call options. The body of the reply is left unread in RawContent for
    /// GetResponse to handle.
    /// </summary>
    public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
        var _client = _proxy.SignClient;
        string _path = "api/v1/user-signature";

        var _request = new HttpRequestMessage(new HttpMethod("GET"), _path);
        // Only a null or empty token throws here. A whitespace-only token is sent as written.
        if (!string.IsNullOrEmpty(_proxy.OAuthAccessToken))
            _request.Headers.Add("Authorization", $"Bearer {_proxy.OAuthAccessToken}");
        else
            throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

        if (additionalHeaders != null)
        {
            foreach (var item in additionalHeaders)
            {
                _request.Headers.Add(item.Key, item.Value);
            }
        }

        // Asked only when no token was passed. A null result makes the send use the overload
        // without a token.
        if (!cancellationToken.HasValue && _proxy.DefaultCancelTokenFactory != null)
            cancellationToken = _proxy.DefaultCancelTokenFactory(_request);

        var _response = cancellationToken.HasValue ? await _client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(_proxy.ConfigAwait) : await _client.SendAsync(_request, completionOption).ConfigureAwait(_proxy.ConfigAwait);

        return new GetResponse() { StatusCode = _response.StatusCode, RawContent = _response.Content, RawHeaders = _response.Headers, ReasonPhrase = _response.ReasonPhrase };
    }

    #region Operation POST api/v1/user-signature
    public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
        var _client = _proxy.SignClient;
        string _path = "api/v1/user-signature";

        var _request = new HttpRequestMessage(new HttpMethod("POST"), _path);
        // The same token rule as Get applies: only null or empty throws, and this check runs
        // before the body is built.
        if (!string.IsNullOrEmpty(_proxy.OAuthAccessToken))
            _request.Headers.Add("Authorization", $"Bearer {_proxy.OAuthAccessToken}");
        else
            throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

        if (additionalHeaders != null)
        {
            foreach (var item in additionalHeaders)
            {
                _request.Headers.Add(item.Key, item.Value);
            }
        }

        // The caller's stream is read during the send, from its current position, so it must stay
        // open until the returned task completes.
        var content = new StreamContent(contentBody.ContentStream); 
        // When ContentLength is set it becomes the Content-Length header. When it is null, no
        // explicit length is set here.
        content.Headers.ContentLength = contentBody.ContentLength;                
        // The upload is labelled application/octet-stream whatever the stream holds. The PDF
        // upload, by contrast, uses multipart form data.
        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");                
        _request.Content = content;
        // Runs after the body is attached, so the factory sees the full request.
        if (!cancellationToken.HasValue && _proxy.DefaultCancelTokenFactory != null)
            cancellationToken = _proxy.DefaultCancelTokenFactory(_request);

        var _response = cancellationToken.HasValue ? await _client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(_proxy.ConfigAwait) : await _client.SendAsync(_request, completionOption).ConfigureAwait(_proxy.ConfigAwait);

        // The reply is wrapped as it is. What PostResponse makes of the body depends on that type.
        return new PostResponse() { StatusCode = _response.StatusCode, RawContent = _response.Content, RawHeaders = _response.Headers, ReasonPhrase = _response.ReasonPhrase };
    }
    #endregion
}
