/*
 * Resource for a special's user collection at "specials/organization/{special_uuid}/users", which
 * lists users with GET, invites one with POST, and exposes the per-user resource as
 * SpecialUserUuid. Both calls check and insert the special id, attach the bearer token or throw,
 * add caller headers, choose a cancellation token, and wrap the raw reply in GetResponse or
 * PostResponse without examining the status. Post also runs the optional validation hook and
 * serializes a PostRequestParameter as the JSON body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users
{
  public class UsersResourceType
  {
    /// <summary>
    /// One ApiClient instance, also passed to SpecialUserUuid, so token and client changes on it
    /// affect both levels.
    /// </summary>
    private readonly ApiClient proxy;
    public Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.SpecialUserUuidResourceType SpecialUserUuid {get;private set;}

    internal UsersResourceType(ApiClient proxy)
    {
      this.proxy = proxy;
      // Created once here, so every read of SpecialUserUuid returns the same child object.
      this.SpecialUserUuid = new Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.SpecialUserUuidResourceType(proxy);

    }

    public string Url { get { return "specials/organization/{special_uuid}/users"; } }

    /// <summary>Search for all special users in your current organization</summary>
    /// <param name="specialUuid">Uuid of the special you want to search users for. This can be a internal Melvimex uuid or the uuid from the organization from the specials point of view</param>
    public virtual async System.Threading.Tasks.Task<GetResponse> Get(string specialUuid, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
      var uri = "specials/organization/{special_uuid}/users";
      // Whitespace-only ids such as "  " throw ArgumentException, while "abc" yields
      // "specials/organization/abc/users".
      if (string.IsNullOrWhiteSpace(specialUuid?.ToString())) { throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!"); }
      uri = uri.Replace("{special_uuid}", specialUuid.ToString());


      var httpRequest = new HttpRequestMessage(new HttpMethod("GET"), uri);
      // Checked before sending, so a missing token throws InvalidOperationException with no
      // network traffic.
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

      // The factory runs only when the caller passed no token, and it receives the fully built
      // request.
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

      // No status check: every reply, success or not, is returned wrapped with its status, body,
      // headers and reason phrase.
      return new GetResponse
      {
        StatusCode = response.StatusCode,
        RawContent = response.Content,
        RawHeaders = response.Headers,
        ReasonPhrase = response.ReasonPhrase
      };
    }

    /// <summary>Invite a new user in your current organization</summary>
    /// <param name="specialUuid">Uuid of the special you want to create users for. This can be a internal Melvimex uuid or the uuid from the organization from the specials point of view</param>
    public virtual async System.Threading.Tasks.Task<PostResponse> Post(string specialUuid, PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
      var uri = "specials/organization/{special_uuid}/users";
      // Same id check as Get; an invalid id fails before the body is validated or serialized.
      if (string.IsNullOrWhiteSpace(specialUuid?.ToString())) { throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!"); }
      uri = uri.Replace("{special_uuid}", specialUuid.ToString());


      var httpRequest = new HttpRequestMessage(new HttpMethod("POST"), uri);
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

      // The hook fires only if it is set and the body fails Validate, which checks email and role.
      // The request is still sent afterwards unless the hook throws.
      if (proxy.OnValidationError != null && !contentBody.Validate())
      {
        proxy.OnValidationError(contentBody);
      }
      // Serialized with Json.NET, so a null Name or Message is omitted from the body while email
      // and role are always present.
      httpRequest.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

      // Placed after the body is attached, so a factory sees the complete POST.
      if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
      {
        cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);
      }

      // The await resumes according to proxy.ConfigAwait; passing false avoids returning to the
      // caller's synchronization context.
      if (cancellationToken.HasValue)
      {
        response = await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
      }
      else
      {
        response = await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
      }

      return new PostResponse
      {
        StatusCode = response.StatusCode,
        RawContent = response.Content,
        RawHeaders = response.Headers,
        ReasonPhrase = response.ReasonPhrase
      };
    }

  }
}
