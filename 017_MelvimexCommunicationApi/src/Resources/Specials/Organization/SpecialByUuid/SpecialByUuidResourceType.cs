using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid
{
  /// <summary>
  /// The special in the organization, addressed by either kind of identifier. It owns the Users
  /// child resource.
  /// </summary>
  public class SpecialByUuidResourceType
  {
    private readonly ApiClient proxy;
    public Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.UsersResourceType Users {get;private set;}

    internal SpecialByUuidResourceType(ApiClient proxy)
    {
      this.proxy = proxy;
      // Users shares this client instance.
      this.Users = new Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.UsersResourceType(proxy);

    }

    public string Url { get { return "specials/organization/{special_uuid}"; } }

    /// <summary>Search for a special in your current organization. The provided uuid can be a Melvimex Special uuid or a UUID that represents the organization from the specials point of view</summary>
    /// <param name="specialUuid">Uuid of the special you want to search for. This can ber a internal Melvimex uuid or the uuid from the organization from the specials point of view</param>
    public virtual async System.Threading.Tasks.Task<GetResponse> Get(string specialUuid, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
      var uri = "specials/organization/{special_uuid}";
      // Whitespace-only identifiers are rejected too, because IsNullOrWhiteSpace is used rather
      // than IsNullOrEmpty.
      if (string.IsNullOrWhiteSpace(specialUuid?.ToString())) { throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!"); }
      // The identifier is inserted as-is, with no URL encoding.
      uri = uri.Replace("{special_uuid}", specialUuid.ToString());


      var httpRequest = new HttpRequestMessage(new HttpMethod("GET"), uri);
      // The bearer token is read at call time, so updating OAuthAccessToken affects later calls.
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

      // An explicit token from the caller overrides the factory.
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

      // The raw content is handed on unread. GetResponse parses it on demand.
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
