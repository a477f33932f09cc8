namespace Melvimex.Communication.Sign.Resources.Card;

using Api;
using Api.Base;
using System.Net.Http;
using System.Net.Http.Formatting;

/// <summary>
/// Wraps the api/v1/card endpoint, which returns the signing card HTML for a set of documents.
/// </summary>
public class CardResourceType
{
    private readonly ApiClient _proxy;

    internal CardResourceType(ApiClient proxy)
    {
        _proxy = proxy;
    }

    #region Operation POST api/v1/card
    /// <summary>
    /// Asks for the card of the documents in contentBody; the body is sent as JSON.
    /// </summary>
    public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
        var _client = _proxy.SignClient;
        string _path = "api/v1/card";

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

        _request.Content = new ObjectContent<PostRequestParameter>(contentBody, new JsonMediaTypeFormatter());
        if (!cancellationToken.HasValue && _proxy.DefaultCancelTokenFactory != null)
            cancellationToken = _proxy.DefaultCancelTokenFactory(_request);

        var _response = cancellationToken.HasValue ? await _client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(_proxy.ConfigAwait) : await _client.SendAsync(_request, completionOption).ConfigureAwait(_proxy.ConfigAwait);

        return new PostResponse() { StatusCode = _response.StatusCode, RawContent = _response.Content, RawHeaders = _response.Headers, ReasonPhrase = _response.ReasonPhrase };
    }
    #endregion
}
