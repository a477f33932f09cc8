/*
 * Sends PUT and GET requests for an account's bar value through a shared ApiClient. Both methods
 * follow the same steps: reject a blank account id, put it into the path template, attach the
 * bearer token or throw, add caller headers, pick a cancellation token, send through proxy.Client,
 * and wrap status, content, headers and reason in a response object. Only PUT carries a body,
 * which is validated when a validation callback exists and then serialized as JSON. PutResponse
 * adds no typed content, while GET returns the typed GetResponse of this namespace.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Models;


namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid.RechtspraakBar
{
    using Melvimex.Communication.Api.Base;
    /// <summary>
    /// Bar is the single required field; Validate reports whether its validator accepts the current
    /// value.
    /// </summary>
    public class PutRequestParameter
    {
        public static ValidatorString Bar_Validator = new ValidatorString(255, null, null, true);

		[JsonProperty("bar")]
		public string Bar { get; set; }
		public bool Validate()
		{
			return Bar_Validator.Validate(this.Bar);
		}

    }

    public class PutResponse : Response
    {
    }

	public class RechtspraakBarResourceType
	{
		/// <summary>
		/// Client that supplies the HttpClient, access token, default cancellation factory,
		/// validation callback and await setting used by every call here.
		/// </summary>
		private readonly ApiClient proxy;

		internal RechtspraakBarResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		/// <summary>
		/// Unexpanded template; each method fills {account_uuid} in its own copy of this string.
		/// </summary>
		public string Url => "profile/{account_uuid}/rechtspraak_bar";


		public virtual async System.Threading.Tasks.Task<PutResponse> Put(string accountUuid, PutRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var path = "profile/{account_uuid}/rechtspraak_bar";
			// A null, empty or whitespace-only id throws before any request is built; for example,
			// "  " fails here.
			if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
			{
				throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}

			// An id of "abc" yields "profile/abc/rechtspraak_bar"; the id is inserted as given,
			// without URL encoding.
			path = path.Replace("{account_uuid}", accountUuid.ToString());

			var requestMessage = new HttpRequestMessage(new HttpMethod("PUT"), path);
			// The token check comes before sending, so a missing token throws
			// InvalidOperationException and no network call is made.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}



			HttpResponseMessage httpResponseMessage;
			if (additionalHeaders != null)
			{
				foreach (var kvp in additionalHeaders)
				{
					requestMessage.Headers.Add(kvp.Key, kvp.Value);
				}
			}
			// A failed validation only invokes the callback with the body, and the request is
			// still sent. Without a callback, Validate is not run at all.
			if (proxy.OnValidationError != null && !contentBody.Validate())
			{
				proxy.OnValidationError.Invoke(contentBody);
			}

			requestMessage.Content = new ObjectContent(typeof (PutRequestParameter), contentBody, new JsonMediaTypeFormatter());

			// An explicit token wins. The factory is asked only when the caller passed none, and
			// it receives the already built request.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
			}
			if (cancellationToken != null)
			{
				httpResponseMessage = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
			httpResponseMessage = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}


			// The HttpContent is stored as received; reading and decoding it is left to the
			// caller.
			var response = new PutResponse()
			{
				StatusCode = httpResponseMessage.StatusCode,
				RawContent = httpResponseMessage.Content,
				RawHeaders = httpResponseMessage.Headers,
				ReasonPhrase = httpResponseMessage.ReasonPhrase,
			};

			return response;
		}

		/// <summary>
		/// Same flow as Put, minus the body, the validation and the serialization steps.
		/// </summary>
		public virtual async System.Threading.Tasks.Task<GetResponse> Get(string accountUuid, System.Threading.CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var path = "profile/{account_uuid}/rechtspraak_bar";
			if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
			{
				throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}

			path = path.Replace("{account_uuid}", accountUuid.ToString());

			var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), path);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}



			HttpResponseMessage httpResponseMessage;
			if (additionalHeaders != null)
			{
				foreach (var kvp in additionalHeaders)
				{
					requestMessage.Headers.Add(kvp.Key, kvp.Value);
				}
			}

			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
			}
			if (cancellationToken != null)
			{
				httpResponseMessage = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
			httpResponseMessage = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}


			var response = new GetResponse()
			{
				StatusCode = httpResponseMessage.StatusCode,
				RawContent = httpResponseMessage.Content,
				RawHeaders = httpResponseMessage.Headers,
				ReasonPhrase = httpResponseMessage.ReasonPhrase,
			};

			return response;
		}

	}

}
