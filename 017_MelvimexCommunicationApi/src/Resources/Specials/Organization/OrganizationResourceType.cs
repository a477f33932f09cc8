/*
 * Entry point for the "specials/organization" resource. It builds its child resource on the same
 * ApiClient, and Get sends an authenticated GET whose reply is wrapped, unparsed, in GetResponse.
 * Get attaches the bearer token, then any caller headers, picks a cancellation token, sends, and
 * copies the status, body, headers and reason phrase.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Specials.Organization
{
  public class OrganizationResourceType
  {
    /// <summary>
    /// Shared client carrying the HttpClient, access token, cancellation-token factory and await
    /// setting; the same instance is handed to the child resource.
    /// </summary>
    private readonly ApiClient proxy;
    public Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.SpecialByUuidResourceType SpecialByUuid {get;private set;}

    /// <summary>
    /// Internal, so only code in this assembly can create it.
    /// </summary>
    internal OrganizationResourceType(ApiClient proxy)
    {
      this.proxy = proxy;
      this.SpecialByUuid = new Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.SpecialByUuidResourceType(proxy);

    }

    /// <summary>
    /// Template only; Get builds its URI from its own literal copy.
    /// </summary>
    public string Url { get { return "specials/organization"; } }

    /// <summary>Search for all specials in your current organization</summary>
    public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
      var uri = "specials/organization";


      var httpRequest = new HttpRequestMessage(new HttpMethod("GET"), uri);
      // The token is checked before anything is sent, so a missing or empty token throws without
      // any network call.
      if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
      {
        httpRequest.Headers.Add("Authorization", $"Bearer {proxy.OAuthAccessToken}");
      }
      else
      {
        throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
      }

      HttpResponseMessage response;
      if (additionalHeaders != null)
      {
        foreach (var header in additionalHeaders)
        {
          httpRequest.Headers.Add(header.Key, header.Value);
        }
      }

      // An explicit token wins. The factory is asked only when none was passed, and it receives
      // the fully built request.
      if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
      {
        cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);
      }

      if (cancellationToken.HasValue)
      {
        response = await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
      }
      else
      {
        response = await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
      }

      // Non-success statuses do not throw here. Callers read StatusCode and then Content or
      // ContentOK, which stay null unless the status was 200.
      return new GetResponse
      {
        StatusCode = response.StatusCode,
        RawContent = response.Content,
        RawHeaders = response.Headers,
        ReasonPhrase = response.ReasonPhrase
      };
    }

  }
}
