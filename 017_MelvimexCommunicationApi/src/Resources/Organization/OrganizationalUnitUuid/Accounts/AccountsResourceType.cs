/*
 * Reads and updates the accounts of one organizational unit through a shared ApiClient. Both
 * methods substitute the unit's identifier into a URL template, add a bearer token and caller
 * headers, and send the request with the client's HttpClient. PATCH also validates and serializes
 * a JSON body listing account identifiers. The raw reply is wrapped in a typed response whose
 * content is parsed later, by status. The only state is the client reference, and its access token
 * must be set before either call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Accounts
{
    public class AccountsResourceType
    {
        /// <summary>
        /// Shared client providing the HttpClient, token, validation callback, cancellation default
        /// and ConfigureAwait flag.
        /// </summary>
        readonly ApiClient proxy;

        internal AccountsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Base URL for the request, relative to common base 
        /// </summary>
        public string Url => @"organization/{organizational_unit_uuid}/accounts";

		#region METHODS

		/// <summary>
		/// GET organization/{organizational_unit_uuid}/accounts
		/// </summary>
		public virtual async Task<GetResponse> Get(string organizationalUnitUuid
				 
			, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			// The doubled braces are escapes in the interpolated string, so the value is the
			// literal template organization/{organizational_unit_uuid}/accounts, ready for
			// Replace.
			var requestUrl = $@"organization/{{organizational_unit_uuid}}/accounts";

			// Checked before the token, so a missing identifier throws ArgumentException even when
			// no token is set. Whitespace-only values are rejected too.
			if(string.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString())) throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
			// The identifier is inserted verbatim, without URL encoding. For example, "abc-123"
			// gives organization/abc-123/accounts.
			requestUrl = requestUrl.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

			var request = new HttpRequestMessage(new HttpMethod("GET"), requestUrl);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			    {
			      request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			    }
			    else
			    {
			      throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			    }
			    			if (additionalHeaders != null)
			    	foreach (var header in additionalHeaders)
			    		request.Headers.Add(header.Key, header.Value);

			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			var t = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			var response = new GetResponse();
			response.StatusCode = t.StatusCode;
			response.RawContent = t.Content;
			response.RawHeaders = t.Headers;
			response.ReasonPhrase = t.ReasonPhrase;

					return response;
		}

		/// <summary>
		/// PATCH organization/{organizational_unit_uuid}/accounts
		/// </summary>
		public virtual async Task<PatchResponse> Patch(string organizationalUnitUuid
				 
			, PatchRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var requestUrl = $@"organization/{{organizational_unit_uuid}}/accounts";

			if(string.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString())) throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
			requestUrl = requestUrl.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

			var request = new HttpRequestMessage(new HttpMethod("PATCH"), requestUrl);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			    {
			      request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			    }
			    else
			    {
			      throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			    }
			    			if (additionalHeaders != null)
			    	foreach (var header in additionalHeaders)
			    		request.Headers.Add(header.Key, header.Value);

			// A failed Validate only reaches the callback, and the request still goes out unless
			// the callback throws. A null body throws here only when the callback is set.
			if (proxy.OnValidationError != null && ! contentBody.Validate())
				proxy.OnValidationError(contentBody);
			// The body is serialized with Json.NET, so AccountUuids is sent under the key
			// accountUuids.
			request.Content = new ObjectContent(typeof(PatchRequestParameter), contentBody, new JsonMediaTypeFormatter()); 
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			var t = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			// PatchResponse parses this content into PatchOKContent only for status 200. Any other
			// status leaves the typed Content null, and the raw content remains readable.
			var response = new PatchResponse();
			response.StatusCode = t.StatusCode;
			response.RawContent = t.Content;
			response.RawHeaders = t.Headers;
			response.ReasonPhrase = t.ReasonPhrase;

					return response;
		}

		#endregion METHODS
    }
}
