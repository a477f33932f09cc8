/*
 * Fetches the alias list for one account. Get fills the account id into a path template, adds the
 * bearer token and caller headers, and sends the request through the shared ApiClient. It returns
 * a GetResponse that holds the raw reply. That response parses the body into GetOKContent, a list
 * of EntityAlias items, the first time Content is read after a 200 status, and caches the result.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Aliases
{
	public class AliasesResourceType
	{
		private readonly ApiClient proxy;
		
		internal AliasesResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
	
	    /// <summary>
	    /// This value still contains the {account_uuid} placeholder. Get performs its own
	    /// substitution rather than reading this property.
	    /// </summary>
	    public string Url
        {
            get 
            {
                return "profile/{account_uuid}/aliases"; 
            }
        }
    
                        /// <summary>
        /// GET - 
        /// </summary>
        public virtual async Task<GetResponse> Get(string accountUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string uri = "profile/{account_uuid}/aliases";
            // Null, empty or whitespace-only ids are rejected before the request is built. Calling
            // ToString on a string returns the same text, so the ?. only guards against null.
            if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) 
            {
                throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
            }
            // The id is inserted as is, with no escaping, so it must already be a valid path
            // segment. For example, "abc" gives "profile/abc/aliases".
            uri = uri.Replace("{account_uuid}", accountUuid.ToString());
            var request = new HttpRequestMessage(new HttpMethod("GET"), uri);

            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

                                    if (additionalHeaders != null)
            {
                foreach (var additionalHeader in additionalHeaders)
                {
                    request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

              

            // A token passed by the caller takes precedence. Otherwise the client's factory, if
            // one is set, derives a token from the built request; with neither, the send has no
            // cancellation.
            if (!cancellationToken.HasValue)
            {
                if (proxy.DefaultCancelTokenFactory != null)
                {
                    cancellationToken = proxy.DefaultCancelTokenFactory(request);
                }
            }

            var response = cancellationToken.HasValue
                ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Non-success statuses are returned here, not thrown. The body stays unparsed until
            // Content is read.
            var result = new GetResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };
            
            return result;

    	}

    }

	/// <summary>
	/// Shares its name with the organization GetOKContent but lives in the Aliases namespace, so
	/// the two are separate types.
	/// </summary>
	public class GetOKContent : ResponseContent
    {
        [JsonProperty("items")]
        public ICollection<EntityAlias> Items { get; set; }
        

        public bool Validate()
        {
                // Validate checks only Items, the single property of this type. Its validator's
                // arguments are interpreted by ValidatorArray.
                return Items_Validator.Validate(Items)
			;
        }

        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);
    }
    
	public class GetResponse : Response
    {
        private ResponseContent _typedContent = null;

        /// <summary>
        /// Parses RawContent only for 200 OK and only on the first read, blocking until
        /// deserialization ends. Any other status yields null on each read.
        /// </summary>
        public override ResponseContent Content {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch(StatusCode)
                {
                    case HttpStatusCode.OK:
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return _typedContent;
            }
        }
        
        /// <summary>
        /// Returns null instead of throwing when the status was not 200, or when Content did not
        /// produce a GetOKContent.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get
            {
                return Content as GetOKContent;
            }
        }
    }
    
}
