/*
 * Posts a sign request for one document to api/v1/document/{uuid}/sign, sending
 * PostRequestParameter as JSON. It returns a PostResponse that turns a 200 body into PostOKContent
 * when read. The steps run in a fixed order: uuid check, path fill, bearer token, extra headers,
 * validation hook, body, cancellation token, send.
 */
namespace Melvimex.Communication.Sign.Resources.Document.Id.Sign;

using Api;
using Api.Base;
using System.Net.Http;
using System.Net.Http.Formatting;

public class SignResourceType
{
    private readonly ApiClient _proxy;

    internal SignResourceType(ApiClient proxy)
    {
        _proxy = proxy;
    }

    #region Operation POST api/v1/document/{uuid}/sign
    public virtual async Task<PostResponse> Post(string uuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
        var _client = _proxy.SignClient;
        string _path = "api/v1/document/{uuid}/sign";

            // A null, empty or whitespace uuid throws ArgumentException before the token is looked
            // at.
            if (string.IsNullOrWhiteSpace(uuid)) throw new ArgumentException("Uri parameter uuid cannot be null or empty!");
        _path = _path.Replace("{uuid}", uuid);
        var _request = new HttpRequestMessage(new HttpMethod("POST"), _path);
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

        // The validation hook runs with a body that fails its check, before it is attached, after the
        // headers are set. Whatever the hook does to contentBody is what gets sent.
        if (_proxy.OnValidationError != null && !contentBody.Validate()) _proxy.OnValidationError(contentBody);

        // JsonMediaTypeFormatter serializes contentBody during the send, not here, so the object
        // must stay unchanged until the returned task completes.
        _request.Content = new ObjectContent<PostRequestParameter>(contentBody, new JsonMediaTypeFormatter());
        // Runs after the body is attached, so a default token factory sees the complete request.
        if (!cancellationToken.HasValue && _proxy.DefaultCancelTokenFactory != null)
            cancellationToken = _proxy.DefaultCancelTokenFactory(_request);

        var _response = cancellationToken.HasValue ? await _client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(_proxy.ConfigAwait) : await _client.SendAsync(_request, completionOption).ConfigureAwait(_proxy.ConfigAwait);

        // Only a 200 reply gets a typed body later. For any other status PostResponse.Content is
        // null.
        return new PostResponse { StatusCode = _response.StatusCode, RawContent = _response.Content, RawHeaders = _response.Headers, ReasonPhrase = _response.ReasonPhrase };
    }
    #endregion
}
