/*
 * Uploads a PDF document with POST api/v1/document and opens the per-document operations through
 * Id. Post builds a request on the shared ApiClient, adds the bearer token and any extra headers,
 * and wraps the stream as one multipart form part. It returns a PostResponse whose body is parsed
 * only when its Content is read.
 */
namespace Melvimex.Communication.Sign.Resources.Document;

using Api;
using Api.Base;
using Resources.Document.Id;
using System.Net.Http;

public class DocumentResourceType
{
    private readonly ApiClient _proxy;

    internal DocumentResourceType(ApiClient proxy)
    {
        _proxy = proxy;
    }

    public IdResourceType Id => new IdResourceType(_proxy);

    #region Operation POST api/v1/document
    public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
        var _client = _proxy.SignClient;
        string _path = "api/v1/document";

        var _request = new HttpRequestMessage(new HttpMethod("POST"), _path);
        // A null, empty or whitespace-only token throws here, before the body is built or anything
        // is sent.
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

        var multiContent = new MultipartFormDataContent();

        // The caller's stream is read during the send, from its current position, so it must stay
        // open until the task completes. MultipartFormDataContent.Add needs ContentName to be
        // non-blank.
        var content = new StreamContent(contentBody.ContentStream); 
        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/pdf");                
        multiContent.Add(content, "file", contentBody.ContentName);

        _request.Content = multiContent;
        // The factory is asked only when the caller passed no token, and it sees the finished
        // request with its body. A null result makes the send use the overload without a token.
        if (!cancellationToken.HasValue && _proxy.DefaultCancelTokenFactory != null)
            cancellationToken = _proxy.DefaultCancelTokenFactory(_request);

        var _response = cancellationToken.HasValue ? await _client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(_proxy.ConfigAwait) : await _client.SendAsync(_request, completionOption).ConfigureAwait(_proxy.ConfigAwait);

        // PostResponse parses a 200 body as PostOKContent and a 400 body as ErrorContent when
        // Content is first read.
        return new PostResponse() { StatusCode = _response.StatusCode, RawContent = _response.Content, RawHeaders = _response.Headers, ReasonPhrase = _response.ReasonPhrase };
    }
    #endregion
}
