/*
 * Reads and updates the support contacts of one organizational unit, given as an identifier in the
 * path, through the shared ApiClient. Patch and Get follow the same order: reject a blank
 * identifier, fill the URL template, require the bearer token, add caller headers, then pick a
 * cancellation token and send. Patch also runs the optional validation hook and attaches a JSON
 * body before the token step. Both return the status, headers and unread body in their response
 * types.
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

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.SupportContacts {
  public class SupportContactsResourceType {
    private readonly ApiClient proxy;

    /// <summary>
    /// Every call reads the token, client and defaults from this proxy at call time.
    /// </summary>
    internal SupportContactsResourceType(ApiClient proxy) {
      this.proxy = proxy;
    }

    #region Available uris
    public string Url => "organization/{organizational_unit_uuid}/support_contacts";
    #endregion

    public virtual async Task<PatchResponse> Patch(string organizationalUnitUuid, PatchRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
      var _url = $"organization/{{organizational_unit_uuid}}/support_contacts";
        // A blank identifier fails fast with ArgumentException. Otherwise the value is put into
        // the template as given, so "ou1" gives organization/ou1/support_contacts.
        if (string.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
          throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
      _url = _url.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

      var _clientRequest = new HttpRequestMessage(new HttpMethod("PATCH"), _url);

      // Without a non-empty token the call throws InvalidOperationException before anything is
      // sent.
      if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
        _clientRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
      else
        throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

      if (additionalHeaders != null)
        foreach (var header in additionalHeaders)
          _clientRequest.Headers.Add(header.Key, header.Value);

      // time to serialize the request body / content
  		if (proxy.OnValidationError != null && contentBody.Validate() == false)
  			proxy.OnValidationError(contentBody);
	  	
	  // This runs after the validation hook above, which only reports: a body that fails Validate
	  // is still serialized and sent. The body goes out as JSON through JsonMediaTypeFormatter,
	  // which honours the JsonProperty names and NullValueHandling on PatchRequestParameter.
	  _clientRequest.Content = new ObjectContent(typeof(PatchRequestParameter), contentBody, new JsonMediaTypeFormatter());
      // The body is attached before the factory runs, so a DefaultCancelTokenFactory sees the
      // complete request, content included.
      if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
        cancellationToken = proxy.DefaultCancelTokenFactory(_clientRequest);

      // Without any token, the overload that takes none is used. ConfigAwait controls whether the
      // continuation resumes on the captured context.
      var _clientResponse = cancellationToken.HasValue ?
        await proxy.Client.SendAsync(_clientRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
        await proxy.Client.SendAsync(_clientRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);

      // Status codes are not checked here; the caller reads StatusCode or ContentOK, which is null
      // unless the reply is 200.
      return new PatchResponse {
        StatusCode = _clientResponse.StatusCode,
        RawContent = _clientResponse.Content,
        RawHeaders = _clientResponse.Headers,
        ReasonPhrase = _clientResponse.ReasonPhrase
      };
    }

    /// <summary>
    /// Same flow as Patch, minus the body and the validation step.
    /// </summary>
    public virtual async Task<GetResponse> Get(string organizationalUnitUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
      var _url = $"organization/{{organizational_unit_uuid}}/support_contacts";
        // Identifier rules match Patch: null or whitespace throws ArgumentException.
        if (string.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
          throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
      _url = _url.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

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
