/*
 * Resource "specials/{special_uuid}/user_information", outside the organization branch, with a GET
 * to read and a PUT that sends a PutRequestParameter body for a special named by UUID or email.
 * Both methods check and insert the id, attach the bearer token or throw, add caller headers,
 * choose a cancellation token, send, and wrap the raw reply without status checks. Put first runs
 * the optional validation hook, then attaches the body as JSON through ObjectContent.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Specials.SpecialByUuid.UserInformation
{
  public class UserInformationResourceType
  {
    /// <summary>
    /// Shared ApiClient providing the HttpClient, access token, token factory, validation hook and
    /// await setting.
    /// </summary>
    private readonly ApiClient proxy;

    internal UserInformationResourceType(ApiClient proxy)
    {
      this.proxy = proxy;

    }

    /// <summary>
    /// Template only; the methods below use their own literal copy.
    /// </summary>
    public string Url { get { return "specials/{special_uuid}/user_information"; } }

    /// <param name="specialUuid">Primary identifier is the UUID of the special object. Alternatively it is also possible to use the email of the special object</param>
    public virtual async System.Threading.Tasks.Task<GetResponse> Get(string specialUuid, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
      var uri = "specials/{special_uuid}/user_information";
      if (string.IsNullOrWhiteSpace(specialUuid?.ToString())) { throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!"); }
      uri = uri.Replace("{special_uuid}", specialUuid.ToString());


      var httpRequest = new HttpRequestMessage(new HttpMethod("GET"), uri);
      // An empty token throws before anything is sent.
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

      // An explicit token takes precedence; the factory sees the request but never replaces a
      // token the caller passed.
      if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
      {
        cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);
      }

      // Only the first overload can be cancelled by a token; both honour completionOption.
      if (cancellationToken.HasValue)
      {
        response = await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
      }
      else
      {
        response = await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
      }

      return new GetResponse
      {
        StatusCode = response.StatusCode,
        RawContent = response.Content,
        RawHeaders = response.Headers,
        ReasonPhrase = response.ReasonPhrase
      };
    }

    /// <summary>
    /// Same flow as Get, plus an optional validation hook and a JSON body built from contentBody.
    /// </summary>
    public virtual async System.Threading.Tasks.Task<PutResponse> Put(string specialUuid, PutRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
    {
      var uri = "specials/{special_uuid}/user_information";
      // The path check runs before the token check, so a bad id reports ArgumentException even
      // when no token is set.
      if (string.IsNullOrWhiteSpace(specialUuid?.ToString())) { throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!"); }
      uri = uri.Replace("{special_uuid}", specialUuid.ToString());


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

      // Invalid bodies are only reported to the handler, not blocked; with no handler, Validate is
      // never called.
      if (proxy.OnValidationError != null && !contentBody.Validate())
      {
        proxy.OnValidationError(contentBody);
      }
      // ObjectContent serializes when the request is sent, using Json.NET through
      // JsonMediaTypeFormatter.
      httpRequest.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

      // Runs after the body is attached, so a factory can inspect it.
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

      // Returned regardless of status; the raw content is passed on unread.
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
