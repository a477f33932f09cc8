/*
 * Resource for one user of a special at
 * "specials/organization/{special_uuid}/users/{special_user_uuid}", offering a GET lookup and a
 * PUT update on the shared ApiClient. Both methods follow one sequence: check and fill both path
 * placeholders, build the request, attach the bearer token or throw, add caller headers, pick a
 * cancellation token, send, and wrap the reply without inspecting its status. Put also runs the
 * optional validation hook and attaches the JSON body before the token factory is consulted, so
 * the factory sees the complete request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid
{
  public class SpecialUserUuidResourceType
  {
    /// <summary>
    /// Shared with the parent resources; supplies the HttpClient, token, factory and ConfigAwait
    /// flag read on every call.
    /// </summary>
    private readonly ApiClient proxy;

    internal SpecialUserUuidResourceType(ApiClient proxy)
    {
      this.proxy = proxy;

    }

    /// <summary>
    /// Template only; Get and Put build their URI from their own copy of this string.
    /// </summary>
    public string Url { get { return "specials/organization/{special_uuid}/users/{special_user_uuid}"; } }

    /// <summary>Search for a special user by UUID or Email</summary>
    /// <param name="specialUuid">Uuid of the special you want to search users for. This can be a internal Melvimex uuid or the uuid from the organization from the specials point of view</param>
    /// <param name="specialUserUuid">Uuid or the email of the special you want to search for</param>
    public virtual async System.Threading.Tasks.Task<GetResponse> Get(string specialUuid, string specialUserUuid, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
      var uri = "specials/organization/{special_uuid}/users/{special_user_uuid}";
      // Null, empty or whitespace-only ids throw ArgumentException before any request is built.
      // For example, " " is rejected, while "abc" turns the template into
      // "specials/organization/abc/users/{special_user_uuid}".
      if (string.IsNullOrWhiteSpace(specialUuid?.ToString())) { throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!"); }
      uri = uri.Replace("{special_uuid}", specialUuid.ToString());
      if (string.IsNullOrWhiteSpace(specialUserUuid?.ToString())) { throw new System.ArgumentException("Uri parameter specialUserUuid cannot be null or empty!"); }
      // The value, which may also be an email, is inserted by plain string replacement with no
      // escaping in this method.
      uri = uri.Replace("{special_user_uuid}", specialUserUuid.ToString());


      // A relative URI, resolved against the HttpClient's base address at send time.
      var httpRequest = new HttpRequestMessage(new HttpMethod("GET"), uri);
      if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
      {
        httpRequest.Headers.Add("Authorization", $"Bearer {proxy.OAuthAccessToken}");
      }
      else
      {
        throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
      }

      HttpResponseMessage response;
      // Caller headers go in after Authorization; a null dictionary simply skips this step.
      if (additionalHeaders != null)
      {
        foreach (var header in additionalHeaders)
        {
          httpRequest.Headers.Add(header.Key, header.Value);
        }
      }

      if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
      {
        cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);
      }

      // With ResponseContentRead, the await finishes only after the whole body is buffered; with
      // ResponseHeadersRead, it returns once the headers arrive.
      if (cancellationToken.HasValue)
      {
        response = await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
      }
      else
      {
        response = await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
      }

      // The raw content is handed over unread and no status check is made, so 4xx and 5xx replies
      // come back here instead of throwing.
      return new GetResponse
      {
        StatusCode = response.StatusCode,
        RawContent = response.Content,
        RawHeaders = response.Headers,
        ReasonPhrase = response.ReasonPhrase
      };
    }

    /// <summary>Update a special user in your organization</summary>
    /// <param name="specialUuid">Uuid of the special you want to search users for. This can be a internal Melvimex uuid or the uuid from the organization from the specials point of view</param>
    /// <param name="specialUserUuid">Uuid or the email of the special you want to search for</param>
    public virtual async System.Threading.Tasks.Task<PutResponse> Put(string specialUuid, string specialUserUuid, PutRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
      var uri = "specials/organization/{special_uuid}/users/{special_user_uuid}";
      if (string.IsNullOrWhiteSpace(specialUuid?.ToString())) { throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!"); }
      uri = uri.Replace("{special_uuid}", specialUuid.ToString());
      if (string.IsNullOrWhiteSpace(specialUserUuid?.ToString())) { throw new System.ArgumentException("Uri parameter specialUserUuid cannot be null or empty!"); }
      uri = uri.Replace("{special_user_uuid}", specialUserUuid.ToString());


      var httpRequest = new HttpRequestMessage(new HttpMethod("PUT"), uri);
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

      // Validation runs only when an OnValidationError handler is set. A failing body is reported
      // to the handler but still sent unless the handler throws. With a handler set, a null
      // contentBody fails here with a NullReferenceException.
      if (proxy.OnValidationError != null && !contentBody.Validate())
      {
        proxy.OnValidationError(contentBody);
      }
      // JsonMediaTypeFormatter serializes through Json.NET, so the JsonProperty names and
      // null-skipping rules on PutRequestParameter shape the body.
      httpRequest.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

      // Runs after the body is attached, so a factory sees the method, URI, headers and content.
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

      return new PutResponse
      {
        StatusCode = response.StatusCode,
        RawContent = response.Content,
        RawHeaders = response.Headers,
        ReasonPhrase = response.ReasonPhrase
      };
    }

  }
}
