/*
 * Sends the GET that requests an insights download with optional start and end query values, and
 * exposes the nested content resource over the same ApiClient. Get builds the query, requires the
 * OAuth token, adds caller headers and picks a cancellation token. It then wraps the reply in a
 * GetResponse parsed on first access.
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

namespace Melvimex.Communication.Api.Resources.Insights.Download
{
	public class DownloadResourceType
	{
		private readonly ApiClient proxy;
		
		public Content.ContentResourceType Content { get; private set; }

		internal DownloadResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			// The child shares this ApiClient, so a token set once serves both Get calls.
			this.Content = new Content.ContentResourceType(proxy);
		}
		
		public string Url
		{
			get
			{
				var path = "insights/download";
				
				return path;
			}
		}

		public virtual async Task<GetResponse> Get(string start, string end, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var path = "insights/download";

			var queryFormat = string.Empty;
			// Parameters whose GetAsString form is null, empty or whitespace are skipped. With
			// values "x" and "y" the query becomes "start=x&end=y"; with only end "y" it is
			// "end=y", with no leading "&".
			queryFormat += string.IsNullOrWhiteSpace(start == null ? null : ApiClient.GetAsString(start)) ? "" : (queryFormat.Any() ? "&" : "") + "start=" + HttpUtility.UrlEncode(ApiClient.GetAsString(start));
			queryFormat += string.IsNullOrWhiteSpace(end == null ? null : ApiClient.GetAsString(end)) ? "" : (queryFormat.Any() ? "&" : "") + "end=" + HttpUtility.UrlEncode(ApiClient.GetAsString(end));
			path += queryFormat.Any() ? "?" + queryFormat : "";

			var httpMethod = new System.Net.Http.HttpMethod("GET");

			var httpRequest = new HttpRequestMessage(httpMethod, path);
			// The token check comes before any send, so a missing token throws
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

			// A caller-given token wins; otherwise the client's factory may supply one from the
			// built request.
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
