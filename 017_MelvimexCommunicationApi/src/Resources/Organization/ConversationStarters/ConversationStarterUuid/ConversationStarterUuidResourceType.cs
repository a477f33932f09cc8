/*
 * Sends GET, DELETE and PUT requests for one conversation starter, chosen by its uuid. It uses the
 * ApiClient handed to the constructor for the access token, HTTP client, cancellation factory,
 * validation callback and await setting. Each method puts the uuid into the relative URL and
 * requires a non-empty OAuth token, which it adds as a Bearer Authorization header. It then copies
 * the caller's headers, picks a cancellation token, sends, and wraps the status, headers, reason
 * phrase and undecoded content in a response object. Put also checks its body through the optional
 * validation callback and serializes it as JSON.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Resources.Organization.ConversationStarters;
namespace Melvimex.Communication.Api.Resources.Organization.ConversationStarters.ConversationStarterUuid
{
    public class ConversationStarterUuidResourceType
    {
        /// <summary>
        /// Proxy to the api client that created this resource
        /// </summary>
        private readonly ApiClient proxy;

        /// <summary>
        /// Internal, so instances come from code in this assembly, such as the ConversationStarters
        /// resource constructor, which passes its own proxy so that both share one client and
        /// token.
        /// </summary>
        internal ConversationStarterUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <remarks>
        /// Relative uri for this resource: organization/conversation_starters/{conversation_starter_uuid}
        /// </remarks>
        public string Url 
        { 
            // The request methods repeat this literal instead of reading Url, so editing one does
            // not change the other; the placeholder is never filled here.
            get { return "organization/conversation_starters/{conversation_starter_uuid}"; } 
        }

        /// <summary>
        /// Reads one conversation starter. The returned GetResponse holds the raw content and
        /// decodes it only when its Content is read. A 404 or 500 comes back as a status code
        /// rather than an exception, since HttpClient.SendAsync does not throw on error status
        /// codes.
        /// </summary>
        public virtual async Task<GetResponse> Get(string conversationStarterUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Replace vars in the request url
            var _url = "organization/conversation_starters/{conversation_starter_uuid}";
            // Rejects null, empty and whitespace-only uuids before the request is built or the
            // token is checked, so this ArgumentException wins over the missing-token error when
            // both apply.
            if (string.IsNullOrWhiteSpace(conversationStarterUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter conversationStarterUuid cannot be null or empty!");
            }
            // Inserted as given, without URL escaping; for example "abc-123" gives
            // "organization/conversation_starters/abc-123", while a value containing "/" would add
            // further path segments.
            _url = _url.Replace("{conversation_starter_uuid}", conversationStarterUuid.ToString());

            // The URI is relative, so HttpClient resolves it against the BaseAddress of
            // proxy.Client when sending.
            var _req = new HttpRequestMessage(new HttpMethod("GET"), _url);
            // The token is read on every call, so changing OAuthAccessToken on the ApiClient
            // affects the next request without rebuilding this object.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // If there are additional headers that needs to be set on this
            // request they are processed here
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    // HttpRequestHeaders.Add checks each name, so content headers such as
                    // Content-Type are refused with an exception here instead of being set on the
                    // request.
                    _req.Headers.Add(header.Key, header.Value);
                }
            }            

            // Create a cancellation source so we can cancel this request
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) {
                // The factory is asked only when the caller passed no token, and it receives the
                // fully built request.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            } 

            // Send the request
            HttpResponseMessage _resp;
            // A token passed by the caller always wins over the factory; with neither, the send
            // runs with no token and can't be cancelled through this call.
            if (cancellationToken.HasValue) {
                // ConfigureAwait(proxy.ConfigAwait) lets the ApiClient decide whether the rest of
                // the method resumes on the captured synchronization context.
                _resp = await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);    
            } else {
                _resp = await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait); 
            }        

            // Wrap response and return
            return new GetResponse
            {
                StatusCode = _resp.StatusCode,
                RawContent = _resp.Content,
                RawHeaders = _resp.Headers,
                ReasonPhrase = _resp.ReasonPhrase
            };
        }

        /// <summary>
        /// Deletes one conversation starter. The steps match Get except for the verb, and the
        /// DeleteResponse carries the status and headers with no typed body.
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(string conversationStarterUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Replace vars in the request url
            var _url = "organization/conversation_starters/{conversation_starter_uuid}";
            // Same guard as Get: a blank uuid throws before the token is checked.
            if (string.IsNullOrWhiteSpace(conversationStarterUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter conversationStarterUuid cannot be null or empty!");
            }
            _url = _url.Replace("{conversation_starter_uuid}", conversationStarterUuid.ToString());

            var _req = new HttpRequestMessage(new HttpMethod("DELETE"), _url);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // If there are additional headers that needs to be set on this
            // request they are processed here
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    _req.Headers.Add(header.Key, header.Value);
                }
            }            

            // Create a cancellation source so we can cancel this request
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) {
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            } 

            // Send the request
            HttpResponseMessage _resp;
            if (cancellationToken.HasValue) {
                _resp = await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);    
            } else {
                _resp = await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait); 
            }        

            // Wrap response and return
            return new DeleteResponse
            {
                StatusCode = _resp.StatusCode,
                RawContent = _resp.Content,
                RawHeaders = _resp.Headers,
                ReasonPhrase = _resp.ReasonPhrase
            };
        }

        /// <summary>
        /// Replaces one conversation starter with contentBody. The uuid and token checks run before
        /// the body is touched, and the headers are added before the body is attached.
        /// </summary>
        public virtual async Task<PutResponse> Put(string conversationStarterUuid, PutRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Replace vars in the request url
            var _url = "organization/conversation_starters/{conversation_starter_uuid}";
            if (string.IsNullOrWhiteSpace(conversationStarterUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter conversationStarterUuid cannot be null or empty!");
            }
            _url = _url.Replace("{conversation_starter_uuid}", conversationStarterUuid.ToString());

            var _req = new HttpRequestMessage(new HttpMethod("PUT"), _url);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // If there are additional headers that needs to be set on this
            // request they are processed here
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    _req.Headers.Add(header.Key, header.Value);
                }
            }
            
            // Serialize request body
            if (proxy.OnValidationError != null && !contentBody.Validate()) {
                // Reached only when a callback is set and Validate returned false. The callback
                // gets the body, and unless it throws, the request is still serialized and sent.
                // Without a callback, Validate is not called at all.
                proxy.OnValidationError(contentBody);
            }
            // JsonMediaTypeFormatter uses Json.NET, so the JsonProperty names apply, and nullable
            // fields marked NullValueHandling.Ignore are left out when null. A null Description or
            // IntroductionText is written as JSON null. The body is set before the cancellation
            // factory runs, so the factory sees the request with its content.
            _req.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());

            // Create a cancellation source so we can cancel this request
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) {
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            } 

            // Send the request
            HttpResponseMessage _resp;
            if (cancellationToken.HasValue) {
                _resp = await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);    
            } else {
                _resp = await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait); 
            }        

            // Wrap response and return
            return new PutResponse
            {
                StatusCode = _resp.StatusCode,
                RawContent = _resp.Content,
                RawHeaders = _resp.Headers,
                ReasonPhrase = _resp.ReasonPhrase
            };
        }
    }
}
