/*
 * Entry point for the legal resource: it lists document sets with an optional offset and limit,
 * and exposes the per-set resource as a child that shares the same ApiClient. Get builds a query
 * string, adds the bearer token and caller headers, picks a cancellation token and returns the raw
 * reply without reading its body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Legal {
  public class LegalResourceType {
    private readonly ApiClient proxy;
    public Resources.Legal.DocumentSetUuid.DocumentSetUuidResourceType DocumentSetUuid { get; private set; }

    internal LegalResourceType(ApiClient proxy) {
      this.proxy = proxy;
      // Created once here, so every access to DocumentSetUuid returns the same instance bound to
      // this proxy.
      this.DocumentSetUuid = new Resources.Legal.DocumentSetUuid.DocumentSetUuidResourceType(proxy);
    }

    #region Available uris
    public string Url => "legal";
    #endregion

    public virtual async Task<GetResponse> Get(long? offset, long? limit, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
      var _url = $"legal";
      string _url_queryparam = string.Empty;
      // A parameter is appended only when its string form from ApiClient.GetAsString is not blank,
      // and the value is URL-encoded. An & is added only when something is already present.
      _url_queryparam += string.IsNullOrWhiteSpace(ApiClient.GetAsString(offset)) ? "" : (_url_queryparam.Any() ? "&" : "") + "offset=" + HttpUtility.UrlEncode(ApiClient.GetAsString(offset));
      _url_queryparam += string.IsNullOrWhiteSpace(ApiClient.GetAsString(limit)) ? "" : (_url_queryparam.Any() ? "&" : "") + "limit=" + HttpUtility.UrlEncode(ApiClient.GetAsString(limit));
	  // For example, offset 20 and limit 10 give legal?offset=20&limit=10. A blank offset with
	  // limit 10 gives legal?limit=10, and when both are blank no ? is added.
	  _url += _url_queryparam.Any() ? "?" + _url_queryparam : "";

      var _clientRequest = new HttpRequestMessage(new HttpMethod("GET"), _url);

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

      return new GetResponse {
        StatusCode = _clientResponse.StatusCode,
        RawContent = _clientResponse.Content,
        RawHeaders = _clientResponse.Headers,
        ReasonPhrase = _clientResponse.ReasonPhrase
      };
    }
  }
} // end namespace
