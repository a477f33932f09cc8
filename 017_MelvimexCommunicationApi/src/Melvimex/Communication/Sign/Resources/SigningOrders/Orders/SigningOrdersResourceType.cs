/*
 * Submits signing orders with POST api/v1/signing-order/orders, sending the parameter object as
 * JSON. It returns a PostResponse that turns a 200 body into PostOKContent when read. The
 * ApiClient supplies the HTTP client, bearer token, cancellation factory and await setting.
 */
namespace Melvimex.Communication.Sign.Resources.SigningOrders.Orders;

using Api;
using Api.Base;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;

public class SigningOrdersResourceType
{
    private readonly ApiClient _proxy;

    internal SigningOrdersResourceType(ApiClient proxy)
    {
        _proxy = proxy;
    }

    #region Operation POST api/v1/signing-order/orders
    public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
        var _client = _proxy.SignClient;
        string _path = "api/v1/signing-order/orders";

        var _request = new HttpRequestMessage(new HttpMethod("POST"), _path);
        // A null, empty or whitespace-only token throws before any extra header or body is added.
        if (!string.IsNullOrWhiteSpace(_proxy.OAuthAccessToken))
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
        // JsonMediaTypeFormatter serializes contentBody during the send, so the object must not
        // change until the call completes.
        _request.Content = new ObjectContent<PostRequestParameter>(contentBody, new JsonMediaTypeFormatter());            
        // The factory sees the request with its body attached and is asked only when no token was
        // passed. A null result sends without one.
        if (!cancellationToken.HasValue && _proxy.DefaultCancelTokenFactory != null)
            cancellationToken = _proxy.DefaultCancelTokenFactory(_request);

        var _response = cancellationToken.HasValue ? await _client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(_proxy.ConfigAwait) : await _client.SendAsync(_request, completionOption).ConfigureAwait(_proxy.ConfigAwait);

        return new PostResponse() { StatusCode = _response.StatusCode, RawContent = _response.Content, RawHeaders = _response.Headers, ReasonPhrase = _response.ReasonPhrase };
    }
    #endregion
}
