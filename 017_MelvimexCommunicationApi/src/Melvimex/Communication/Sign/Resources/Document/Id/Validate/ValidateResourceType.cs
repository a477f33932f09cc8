/*
 * Asks the service to validate one document with GET api/v1/document/{uuid}/validate, sending the
 * download grant token as a query parameter. The request is built in the same order as the other
 * operations: arguments checked and escaped into the URL, bearer token, extra headers,
 * cancellation token, send. The returned GetResponse parses a 200 body into GetOKContent the first
 * time Content is read and caches it. Any other status gives null.
 */
namespace Melvimex.Communication.Sign.Resources.Document.Id.Validate;

using Api;
using Api.Base;
using System.Net.Http;

public class ValidateResourceType
{
    private readonly ApiClient _proxy;

    internal ValidateResourceType(ApiClient proxy)
    {
        _proxy = proxy;
    }

    #region Operation GET api/v1/document/{uuid}/validate?downloadGrantToken={downloadToken}
    public virtual async Task<GetResponse> Get(string uuid, string downloadGrantToken, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
        var _client = _proxy.SignClient;
        string _path = "api/v1/document/{uuid}/validate?downloadGrantToken={downloadToken}";

            // Both arguments reject null, empty and whitespace-only values, and uuid is checked
            // first.
            if (string.IsNullOrWhiteSpace(uuid)) throw new ArgumentException("Uri parameter uuid cannot be null or empty!");
            if (string.IsNullOrWhiteSpace(downloadGrantToken)) throw new ArgumentException("Uri parameter downloadGrantToken can't be null or empty!");
        // The placeholder in the template is named {downloadToken}, not the parameter name, and
        // both values are escaped before they go into the path and query string. For example, a
        // token "a&b" stays a single query parameter.
        _path = _path.Replace("{uuid}", Uri.EscapeDataString(uuid)).Replace("{downloadToken}", Uri.EscapeDataString(downloadGrantToken));
        var _request = new HttpRequestMessage(new HttpMethod("GET"), _path);
        // A whitespace-only OAuth token passes this test. Only a null or empty token throws.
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

        // Consulted only when the caller gave no token. The factory receives the request with its
        // final URL and headers.
        if (!cancellationToken.HasValue && _proxy.DefaultCancelTokenFactory != null)
            cancellationToken = _proxy.DefaultCancelTokenFactory(_request);

        var _response = cancellationToken.HasValue ? await _client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(_proxy.ConfigAwait) : await _client.SendAsync(_request, completionOption).ConfigureAwait(_proxy.ConfigAwait);

        // The reply is not disposed here. Its content stays in RawContent for the lazy parse in
        // GetResponse.
        return new GetResponse { StatusCode = _response.StatusCode, RawContent = _response.Content, RawHeaders = _response.Headers, ReasonPhrase = _response.ReasonPhrase };
    }
    #endregion
}
