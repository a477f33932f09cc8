/*
 * Client wrapper for the OAuth-secured stats/usage/time_series resource. Get builds a query string
 * from the data set and time scale, requires a bearer token, adds caller headers and sends the GET
 * through the ApiClient's HttpClient. It wraps the unread reply in a GetResponse, whose Content
 * property reads the OK body on demand.
 */
namespace Melvimex.Communication.Api.Resources.Stats.Usage.TimeSeries
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Threading;
    using System.Net;
    using System.Net.Http;
    using Newtonsoft.Json;
    using Base;
    using Models;
    using Base.Authentication;
    using Base.Serialization;
    
    /// <summary>
	/// Time Series
	/// </summary>
	public class TimeSeriesResourceType
    {
        private readonly ApiClient proxy;

        internal TimeSeriesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

		public string Url
		{
			get
			{
				return "stats/usage/time_series";
			}
		}

		public virtual async System.Threading.Tasks.Task<GetResponse> Get(EDataSetTS dataSetTS, ETimeScale timeScale, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string,string> additionalHeaders = null)
		{
			var requestUri = this.Url;
			var queryStringParameters = string.Empty;
			// Each parameter is appended only when its converted text is not blank, and it gets a
			// leading & only when something precedes it. With texts A and B the URI is
			// stats/usage/time_series?dataSetTS=A&timeScale=B. If dataSetTS converts to blank, it
			// is stats/usage/time_series?timeScale=B, with no stray &.
			queryStringParameters += string.IsNullOrWhiteSpace(ApiClient.GetAsString(dataSetTS)) ? "" : (queryStringParameters.Any() ? "&" : "") + "dataSetTS=" + System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(dataSetTS));
			queryStringParameters += string.IsNullOrWhiteSpace(ApiClient.GetAsString(timeScale)) ? "" : (queryStringParameters.Any() ? "&" : "") + "timeScale=" + System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(timeScale));
			// The ? is added only when at least one parameter survived, so two blank values leave
			// the bare path.
			requestUri += queryStringParameters.Any() ? "?" + queryStringParameters : "";
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), requestUri);
			// Runs before sending, so a null or empty access token throws
			// InvalidOperationException and no request goes out.
			if (string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
			if (additionalHeaders != null)
			{
				foreach (var header in additionalHeaders)
				{
					request.Headers.Add(header.Key, header.Value);
				}
			}
			HttpResponseMessage responseMessage;
            // A caller-supplied cancellation token wins; otherwise the ApiClient's factory may
            // supply one, and with neither the send runs without one.
            if(!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
            }
			if(cancellationToken.HasValue)
			{
				responseMessage = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
			}
			else
			{
				responseMessage = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
			}
			// No status check; error replies are returned, and GetResponse.Content then yields
			// null for them.
			return new GetResponse
			{
				StatusCode = responseMessage.StatusCode,
				RawContent = responseMessage.Content,
				RawHeaders = responseMessage.Headers,
				ReasonPhrase = responseMessage.ReasonPhrase
			};
		}
		
    }
}
