/*
 * Sends authenticated GET and PUT requests for one legal document set, addressed by its identifier
 * in the path, through the shared ApiClient. Both methods run the same steps in order: check the
 * identifier, fill the URL template, attach the bearer token, add caller headers, choose a
 * cancellation token, send, and copy the raw reply into a response object. The body of that reply
 * is parsed only later.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Legal.DocumentSetUuid {
  public class DocumentSetUuidResourceType {
    private readonly ApiClient proxy;

    /// <summary>
    /// All calls read the token, HttpClient and defaults from this proxy at call time, so a token
    /// set after construction is still used.
    /// </summary>
    internal DocumentSetUuidResourceType(ApiClient proxy) {
      this.proxy = proxy;
    }

    #region Available uris
    public string Url => "legal/{document_set_uuid}";
    #endregion

    public virtual async Task<GetResponse> Get(string documentSetUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
      var _url = $"legal/{{document_set_uuid}}";
        // A null, empty or whitespace identifier throws ArgumentException before any request
        // exists. The value "abc" gives the relative path legal/abc, which is resolved against the
        // client's base address.
        if (string.IsNullOrWhiteSpace(documentSetUuid?.ToString()))
          throw new ArgumentException("Uri parameter documentSetUuid cannot be null or empty!");
      _url = _url.Replace("{document_set_uuid}", documentSetUuid.ToString());

      var _clientRequest = new HttpRequestMessage(new HttpMethod("GET"), _url);

      // A null or empty token throws InvalidOperationException, and nothing is sent.
      if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
        _clientRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
      else
        throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

      if (additionalHeaders != null)
        foreach (var header in additionalHeaders)
          _clientRequest.Headers.Add(header.Key, header.Value);

      // A token from the caller wins. The client's factory is consulted only when none was given,
      // and it receives the finished request with all headers.
      if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
        cancellationToken = proxy.DefaultCancelTokenFactory(_clientRequest);

      // With still no token, the overload without one is used. ConfigAwait decides whether the
      // continuation resumes on the captured context.
      var _clientResponse = cancellationToken.HasValue ?
        await proxy.Client.SendAsync(_clientRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
        await proxy.Client.SendAsync(_clientRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);

      // Error statuses are returned, not thrown, and the body stays unread in RawContent.
      return new GetResponse {
        StatusCode = _clientResponse.StatusCode,
        RawContent = _clientResponse.Content,
        RawHeaders = _clientResponse.Headers,
        ReasonPhrase = _clientResponse.ReasonPhrase
      };
    }

    /// <summary>
    /// Same steps as Get with the PUT verb; no request body is attached.
    /// </summary>
    public virtual async Task<PutResponse> Put(string documentSetUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
      var _url = $"legal/{{document_set_uuid}}";
        if (string.IsNullOrWhiteSpace(documentSetUuid?.ToString()))
          throw new ArgumentException("Uri parameter documentSetUuid cannot be null or empty!");
      _url = _url.Replace("{document_set_uuid}", documentSetUuid.ToString());

      var _clientRequest = new HttpRequestMessage(new HttpMethod("PUT"), _url);

      if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
        _clientRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
      else
        throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

      if (additionalHeaders != null)
        foreach (var header in additionalHeaders)
          _clientRequest.Headers.Add(header.Key, header.Value);

      if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
        cancellationToken = proxy.DefaultCancelTokenFactory(_clientRequest);

      var _clientResponse = cancellationToken.HasValue ?
        await proxy.Client.SendAsync(_clientRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
        await proxy.Client.SendAsync(_clientRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);

      return new PutResponse {
        StatusCode = _clientResponse.StatusCode,
        RawContent = _clientResponse.Content,
        RawHeaders = _clientResponse.Headers,
        ReasonPhrase = _clientResponse.ReasonPhrase
      };
    }
  }
} // end namespace
