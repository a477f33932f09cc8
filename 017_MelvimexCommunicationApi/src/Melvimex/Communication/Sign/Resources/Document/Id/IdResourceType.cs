/*
 * Carries the operations on one document: Get and Delete on api/v1/document/{uuid}, plus
 * properties that open its decline, original, prepare, signed, validate and sign sub-resources.
 * Each sub-resource is created on access and shares the same ApiClient, which supplies the HTTP
 * client, OAuth token, default cancellation factory and await setting. Both methods follow the
 * same order: check uuid, fill the path, add the token, add extra headers, pick a cancellation
 * token, send, and wrap the reply without reading its body.
 */
namespace Melvimex.Communication.Sign.Resources.Document.Id;

using Api;
using Api.Base;
using Resources.Document.Id.Decline;
using Resources.Document.Id.Original;
using Resources.Document.Id.Prepare;
using Resources.Document.Id.Signed;
using Resources.Document.Id.Sign;
using Resources.Document.Id.Validate;
using System.Net.Http;

public class IdResourceType
{
    private readonly ApiClient _proxy;

    internal IdResourceType(ApiClient proxy)
    {
        _proxy = proxy;
    }

    /// <summary>
    /// Each of these properties returns a new instance bound to _proxy, so keeping one is the same
    /// as reading the property again.
    /// </summary>
    public DeclineResourceType Decline => new DeclineResourceType(_proxy);

    public OriginalResourceType Original => new OriginalResourceType(_proxy);

    public PrepareResourceType Prepare => new PrepareResourceType(_proxy);

    public SignedResourceType Signed => new SignedResourceType(_proxy);

    public ValidateResourceType Validate => new ValidateResourceType(_proxy);

    public SignResourceType Sign => new SignResourceType(_proxy);

    #region Operation GET api/v1/document/{uuid}
    /// <summary>
    /// The body is not parsed here. GetResponse.Content reads it on first access, only for status
    /// 200, and gives null for any other status.
    /// </summary>
    public virtual async Task<GetResponse> Get(string uuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
        var _client = _proxy.SignClient;
        string _path = "api/v1/document/{uuid}";

        // Whitespace-only values are rejected too. This check runs before the token check, so a
        // bad uuid throws ArgumentException even when no token is set.
        if (string.IsNullOrWhiteSpace(uuid)) throw new ArgumentException("Uri parameter uuid cannot be null or empty!");
        _path = _path.Replace("{uuid}", uuid);
        var _request = new HttpRequestMessage(new HttpMethod("GET"), _path);
        // Only a null or empty token throws here. A token made of spaces passes and is sent as
        // written.
        if (!string.IsNullOrEmpty(_proxy.OAuthAccessToken))
            _request.Headers.Add("Authorization", $"Bearer {_proxy.OAuthAccessToken}");
        else
            throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

        if (additionalHeaders != null)
        {
            foreach (var item in additionalHeaders)
            {
                // HttpRequestHeaders.Add throws when a key is a content header such as
                // Content-Type, so such headers cannot be passed this way.
                _request.Headers.Add(item.Key, item.Value);
            }
        }

        // A token passed by the caller always wins. The factory is consulted only when none was
        // given, and a null result sends without a token.
        if (!cancellationToken.HasValue && _proxy.DefaultCancelTokenFactory != null)
            cancellationToken = _proxy.DefaultCancelTokenFactory(_request);

        var _response = cancellationToken.HasValue ? await _client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(_proxy.ConfigAwait) : await _client.SendAsync(_request, completionOption).ConfigureAwait(_proxy.ConfigAwait);

        // Status, headers and reason phrase are copied out, and the body is handed over as
        // RawContent for the response type to parse later.
        return new GetResponse() { StatusCode = _response.StatusCode, RawContent = _response.Content, RawHeaders = _response.Headers, ReasonPhrase = _response.ReasonPhrase };
    }
    #endregion

    #region Operation DELETE api/v1/document/{uuid}
    public virtual async Task<DeleteResponse> Delete(string uuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
        var _client = _proxy.SignClient;
        string _path = "api/v1/document/{uuid}";

        if (string.IsNullOrWhiteSpace(uuid)) throw new ArgumentException("Uri parameter uuid cannot be null or empty!");
        _path = _path.Replace("{uuid}", uuid);
        var _request = new HttpRequestMessage(new HttpMethod("DELETE"), _path);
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

        if (!cancellationToken.HasValue && _proxy.DefaultCancelTokenFactory != null)
            cancellationToken = _proxy.DefaultCancelTokenFactory(_request);

        var _response = cancellationToken.HasValue ? await _client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(_proxy.ConfigAwait) : await _client.SendAsync(_request, completionOption).ConfigureAwait(_proxy.ConfigAwait);

        // DeleteResponse adds no typed content of its own, so the outcome is read from StatusCode
        // and the raw parts.
        return new DeleteResponse() { StatusCode = _response.StatusCode, RawContent = _response.Content, RawHeaders = _response.Headers, ReasonPhrase = _response.ReasonPhrase };
    }
    #endregion
}
