/*
 * Reads and creates email footers for one organizational unit. Its Preview child, built in the
 * constructor on the same ApiClient, posts a footer body to the preview endpoint. Get and Post
 * follow the same sequence: reject a blank unit id, fill the path, add the bearer token, copy
 * extra headers, then send and wrap the reply. Post also runs the optional validation hook and
 * attaches a JSON body before choosing a cancellation token. An HTTP error is not thrown; it comes
 * back in the response's StatusCode.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;

using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.EmailFooters
{
    public class EmailFootersResourceType
    {
        /// <summary>
        /// Shared client; its token, cancellation factory and await setting are read on each call
        /// rather than captured here.
        /// </summary>
        private readonly ApiClient proxy;

        public Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.EmailFooters.Preview.PreviewResourceType Preview { get; private set; }

        internal EmailFootersResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Preview gets the same proxy, so it uses the same token, HttpClient and hooks as this
            // resource.
            this.Preview = new Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.EmailFooters.Preview.PreviewResourceType(proxy);
        }

        /// <summary>
        /// The path template as text; Get and Post build their own copy of the path rather than
        /// reading this property.
        /// </summary>
        public string Url => "organization/{organizational_unit_uuid}/email_footers";

        public virtual async Task<GetResponse> Get(string organizationalUnitUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string uri = "organization/{organizational_unit_uuid}/email_footers";

            // Null, empty and whitespace-only ids are rejected before any request exists. For
            // example, " " throws ArgumentException.
            if(string.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }

            uri = uri.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());
            var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), uri);


            // Without a token the call throws InvalidOperationException and nothing is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }


            HttpResponseMessage responseMessage;

            // A null dictionary is skipped. Entries go into the request headers, where Headers.Add
            // throws for content headers such as Content-Type.
            if (additionalHeaders != null)
            {
                foreach (KeyValuePair<string, string> additionalHeader in additionalHeaders)
                {
                    requestMessage.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }


            // The factory runs only when the caller passed no token; an explicit
            // CancellationToken.None also counts as passed.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(requestMessage);
            }

            if (cancellationToken.HasValue)
            {
                responseMessage = await proxy.Client.SendAsync(requestMessage,  completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } else
            {
                responseMessage = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The body is not read here; GetResponse parses it on first access to Content.
            var response = new GetResponse();
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            return response;
        }  

        public virtual async Task<PostResponse> Post(string organizationalUnitUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string uri = "organization/{organizational_unit_uuid}/email_footers";

            if(string.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }

            uri = uri.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), uri);


            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }


            HttpResponseMessage responseMessage;

            if (additionalHeaders != null)
            {
                foreach (KeyValuePair<string, string> additionalHeader in additionalHeaders)
                {
                    requestMessage.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }


            // Validation runs only when a handler is registered. After the handler returns, the
            // body is still serialized and sent, so the handler must throw to stop the call. With
            // a handler set, a null contentBody throws here.
            if (proxy.OnValidationError != null && ! contentBody.Validate())
            {
                proxy.OnValidationError.Invoke(contentBody);
            }
            // JsonMediaTypeFormatter serializes with Json.NET, so the JsonProperty names apply,
            // giving a body such as {"content":"...","language":"en"}.
            requestMessage.Content = new ObjectContent( typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter() );

            // This comes after Content is attached, so the factory sees the complete request, body
            // included.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(requestMessage);
            }

            if (cancellationToken.HasValue)
            {
                responseMessage = await proxy.Client.SendAsync(requestMessage,  completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } else
            {
                responseMessage = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // PostResponse declares no typed content, so only the base Response members carry the
            // reply.
            var response = new PostResponse();
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            return response;
        }
    }
}
