/*
 * Fetches organization-wide quick statistics with a parameterless GET through the shared
 * ApiClient. The request uses the fixed relative path organization/quickstats and carries the
 * bearer token and any caller headers. It is sent with the caller's cancellation token, one from
 * the client's factory, or none, and the raw reply is returned unread.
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

namespace Melvimex.Communication.Api.Resources.Organization.Quickstats {
  public class QuickstatsResourceType {
    private readonly ApiClient proxy;

    internal QuickstatsResourceType(ApiClient proxy) {
      this.proxy = proxy;
    }

    #region Available uris
    public string Url => "organization/quickstats";
    #endregion

    public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
      var _url = $"organization/quickstats";
      // No identifier or query is involved, so the URL needs no checks and the request is built
      // directly.
      var _clientRequest = new HttpRequestMessage(new HttpMethod("GET"), _url);

      // A missing token throws InvalidOperationException here, after the request object exists but
      // before any network call.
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

      // The returned GetResponse carries the raw content; errors come back as status codes, not
      // exceptions.
      return new GetResponse {
        StatusCode = _clientResponse.StatusCode,
        RawContent = _clientResponse.Content,
        RawHeaders = _clientResponse.Headers,
        ReasonPhrase = _clientResponse.ReasonPhrase
      };
    }
  }
} // end namespace
