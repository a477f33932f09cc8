/*
 * Sends the GET for insight download content, passing downloadToken as the download_token query
 * value. It builds the relative path, requires the client's OAuth token, adds caller headers and
 * picks a cancellation token. The reply is wrapped in a GetResponse that does not parse the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Insights.Download.Content
{
	public class ContentResourceType
	{
		private readonly ApiClient proxy;
		

		internal ContentResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		
		public string Url
		{
			get
			{
				var path = "insights/download/content";
				
				return path;
			}
		}

		public virtual async Task<GetResponse> Get(string downloadToken, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var path = "insights/download/content";

			var queryFormat = string.Empty;
			// A null or blank token, as judged after GetAsString, adds no query, and the request
			// is still sent to the bare path. Otherwise the value is URL-encoded, so if
			// GetAsString returns "a+b" the query is "download_token=a%2bb".
			queryFormat += string.IsNullOrWhiteSpace(downloadToken == null ? null : ApiClient.GetAsString(downloadToken)) ? "" : (queryFormat.Any() ? "&" : "") + "download_token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(downloadToken));
			path += queryFormat.Any() ? "?" + queryFormat : "";

			var httpMethod = new System.Net.Http.HttpMethod("GET");

			var httpRequest = new HttpRequestMessage(httpMethod, path);
			// Sending requires a non-empty OAuthAccessToken; without one the method throws
			// InvalidOperationException.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				httpRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			if (additionalHeaders != null)
			{
				foreach(var header in additionalHeaders)
				{
					httpRequest.Headers.Add(header.Key, header.Value);
				}
			}

			// The client's factory is asked for a token only when none was passed in, and a null
			// answer sends without one.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);

			var result = cancellationToken.HasValue ? await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
			return new GetResponse()
			{
				StatusCode = result.StatusCode,
				RawContent = result.Content,
				RawHeaders = result.Headers,
				ReasonPhrase = result.ReasonPhrase,
			};
		}
	}
}
