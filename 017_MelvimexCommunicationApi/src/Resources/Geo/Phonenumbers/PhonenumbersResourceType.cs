/*
 * Sends the GET for the phone-numbers endpoint and exposes the nested validate resource, both over
 * the shared ApiClient. Get builds a relative request, attaches the client's bearer token, adds
 * caller headers and settles on a cancellation token. It then wraps the HttpClient reply in a
 * GetResponse whose body is parsed only when read.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Geo.Phonenumbers
{
	public class PhonenumbersResourceType
	{
		private readonly ApiClient proxy;
		
		public Validate.ValidateResourceType Validate { get; private set; }

		internal PhonenumbersResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.Validate = new Validate.ValidateResourceType(proxy);
		}
		
		public string Url
		{
			get
			{
				var path = "geo/phonenumbers";
				
				return path;
			}
		}

		public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var path = "geo/phonenumbers";
			
			var httpMethod = new System.Net.Http.HttpMethod("GET");

			var httpRequest = new HttpRequestMessage(httpMethod, path);
			// An unset or empty OAuthAccessToken throws InvalidOperationException before anything
			// is sent.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				httpRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			// Caller headers go in after Authorization; HttpRequestHeaders.Add throws for
			// content-only names such as Content-Type.
			if (additionalHeaders != null)
			{
				foreach(var header in additionalHeaders)
				{
					httpRequest.Headers.Add(header.Key, header.Value);
				}
			}
			// The factory is asked only when the caller gave no token, and it sees the finished
			// request; a null result means sending without one.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);

			// A non-success status does not throw here; it is carried in the returned response.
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
