/*
 * Reads and writes an account's signature over HTTP. SignatureResourceType.Get can append a
 * context query parameter and returns a GetResponse. Post serializes a PostRequestParameter as
 * JSON and returns a PostResponse that decodes a 200 body into PostOKContent on first access and
 * caches it. Both calls share the same steps: reject a blank account id, fill the path template,
 * require the client's bearer token, add extra headers, choose a cancellation token, send, and
 * wrap the raw reply. Every Validate in this file returns true, so Post never triggers the
 * validation callback.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using Melvimex.Communication.Api.Models;


namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Signature
{
    using Melvimex.Communication.Api.Base;
    public class PostOKContent : ResponseContent
    {
        public static ValidatorString Content_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("content", NullValueHandling = NullValueHandling.Ignore)]
		public string Content { get; set; }

        public static ValidatorBase ContextType_Validator = new ValidatorBase(false);

		[JsonProperty("contextType", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
		public ESignatureContextType? ContextType { get; set; }
		public bool Validate()
		{
			return true;
		}

    }

    /// <summary>
    /// Request body. A null content or contextType is omitted from the JSON, so posting an empty
    /// object sends {}.
    /// </summary>
    public class PostRequestParameter
    {
        public static ValidatorString Content_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("content", NullValueHandling = NullValueHandling.Ignore)]
		public string Content { get; set; }

        public static ValidatorBase ContextType_Validator = new ValidatorBase(false);

		[JsonProperty("contextType", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
		public ESignatureContextType? ContextType { get; set; }
		public bool Validate()
		{
			return true;
		}

    }

    public class PostResponse : Response
    {
        /// <summary>
        /// Parsed 200 body, kept after the first successful decode; null for other statuses.
        /// </summary>
        private ResponseContent _typedContent;
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                else
                {
                    // Only status 200 is decoded; other codes leave the cache null, so each read
                    // of Content goes through this switch again.
                    switch (this.StatusCode)
                    {
                        case HttpStatusCode.OK:
                        {
                            _typedContent = this.RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }
                }

                return _typedContent;
            }
        }


        /// <summary>
        /// Null for non-200 replies, because Content is null in that case.
        /// </summary>
        public virtual PostOKContent ContentOK => this.Content as PostOKContent;

    }

	public class SignatureResourceType
	{
		private readonly ApiClient proxy;

		internal SignatureResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		public string Url => "profile/{account_uuid}/signature";


		/// <summary>
		/// The context argument is optional; with no value, the request goes to the bare path.
		/// </summary>
		public virtual async System.Threading.Tasks.Task<GetResponse> Get(string accountUuid, EContext? context, System.Threading.CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var path = "profile/{account_uuid}/signature";
			if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
			{
				throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}

			path = path.Replace("{account_uuid}", accountUuid.ToString());

			// Starts empty, so the "&" branch below is never taken for this single parameter; the
			// lambda in Any only tests whether the string is non-empty.
			var queryParameterString = string.Empty;
			// With context null, or GetAsString returning whitespace, nothing is added. Otherwise
			// "context=" is added with the URL-encoded text; for example, the text "a b" becomes
			// "context=a+b".
			queryParameterString += string.IsNullOrWhiteSpace(context.HasValue ? ApiClient.GetAsString(context) : null) ? "" : (queryParameterString.Any(x => true) ? "&" : "") + "context=" + HttpUtility.UrlEncode(ApiClient.GetAsString(context));
			// The "?" is added only when a parameter exists, giving for example
			// "profile/abc/signature?context=a+b".
			path += queryParameterString.Any(x => true) ? "?" + queryParameterString : "";

			var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), path);
			// A token is required: an empty OAuthAccessToken throws before the request is sent.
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

			// A token passed by the caller takes precedence; the client's factory is used only
			// when none was passed.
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
		/// <summary>
		/// Posts the body to the same path as Get, without query parameters.
		/// </summary>
		public virtual async System.Threading.Tasks.Task<PostResponse> Post(string accountUuid, PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var path = "profile/{account_uuid}/signature";
			if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
			{
				throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}

			path = path.Replace("{account_uuid}", accountUuid.ToString());

			var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), path);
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
			// PostRequestParameter.Validate returns true, so this callback is not invoked here,
			// and the body is sent regardless.
			if (proxy.OnValidationError != null && !contentBody.Validate())
			{
				proxy.OnValidationError.Invoke(contentBody);
			}

			// The body is serialized with a new JsonMediaTypeFormatter, which honours the
			// JsonProperty names and null-omission rules on the parameter class.
			requestMessage.Content = new ObjectContent(typeof (PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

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


			// Status, headers and unread content are copied; decoding waits until Content is read
			// on the returned PostResponse.
			var response = new PostResponse()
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
