/*
 * Sends the GET that returns business-rule violations grouped by violation, with optional start
 * and end query values. Get assembles the query, requires the client's OAuth token, adds caller
 * headers and picks a cancellation token. It then wraps the HttpClient reply in a GetResponse that
 * parses the body on first access.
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

namespace Melvimex.Communication.Api.Resources.Insights.BusinessRuleViolations.ByViolation
{
	public class ByViolationResourceType
	{
		private readonly ApiClient proxy;
		

		internal ByViolationResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		
		public string Url
		{
			get
			{
				var path = "insights/business_rule_violations/by_violation";
				
				return path;
			}
		}

		public virtual async Task<GetResponse> Get(string start, string end, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var path = "insights/business_rule_violations/by_violation";

			var queryFormat = string.Empty;
			// Each parameter is dropped when null or when its GetAsString form is empty or
			// whitespace. Otherwise it is URL-encoded and prefixed with "&" only if the query
			// already has text. If GetAsString gives "a b" for start and end is null, the query is
			// "start=a+b".
			queryFormat += string.IsNullOrWhiteSpace(start == null ? null : ApiClient.GetAsString(start)) ? "" : (queryFormat.Any() ? "&" : "") + "start=" + HttpUtility.UrlEncode(ApiClient.GetAsString(start));
			queryFormat += string.IsNullOrWhiteSpace(end == null ? null : ApiClient.GetAsString(end)) ? "" : (queryFormat.Any() ? "&" : "") + "end=" + HttpUtility.UrlEncode(ApiClient.GetAsString(end));
			// "?" is appended only when some parameter survived, so with both dropped the path
			// stays bare.
			path += queryFormat.Any() ? "?" + queryFormat : "";

			var httpMethod = new System.Net.Http.HttpMethod("GET");

			var httpRequest = new HttpRequestMessage(httpMethod, path);
			// No request is sent without a non-empty token; the method throws
			// InvalidOperationException instead.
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
