/*
 * Sends GET, PUT and DELETE requests for one invite, picked by its uuid, through the ApiClient
 * held in proxy. Each method follows the same order: fill the uuid into the URL template, require
 * an OAuth access token, add any extra headers, choose a cancellation token, send, then wrap the
 * raw reply in a typed response without reading its body. Put also validates and attaches a
 * PutRequestParameter body before sending. Non-success statuses are returned rather than thrown,
 * so callers must inspect StatusCode or the typed Content.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Resources.Accounts.Invites;
using Melvimex.Communication.Api.Resources.Accounts.Invites.InviteByUuid;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.Accounts.Invites.InviteByUuid
{
    public  class InviteByUuidResourceType
    {
        /// <summary>
        /// Supplies the access token, HTTP client, default cancel-token factory, validation handler
        /// and await setting; each call reads them afresh, so a token changed between calls applies
        /// to the next request.
        /// </summary>
        private readonly ApiClient proxy;
        internal InviteByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// A relative path whose placeholder is replaced per call; the template itself never
        /// changes.
        /// </summary>
        public  string Url { get {return "accounts/invites/{invite_uuid}";  }}

        public virtual async Task<GetResponse> Get(string inviteUuid, CancellationToken? cancellationToken = null ,HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string,string> additionalHeaders = null)
        {
            //build request url
            var requestUrl = Url;
            // Null, empty and whitespace-only uuids are rejected before any request is built.
            if (string.IsNullOrWhiteSpace(inviteUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter inviteUuid cannot be null or empty!");
            }
            // The uuid is inserted as given: "abc" yields accounts/invites/abc.
            requestUrl = requestUrl.Replace("{invite_uuid}", inviteUuid.ToString());
            //create http request
            var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), requestUrl);
            //add oauth api token to header
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // A missing token fails the call before anything is sent, after the uuid check has
                // already passed.
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            //add additional headers            
            if (additionalHeaders!= null) {
                foreach (var header in additionalHeaders)
                {                    
	                // HttpRequestHeaders.Add throws for malformed values and for headers that
	                // belong on content, such as Content-Type, so one bad entry aborts the whole
	                // call.
	                requestMessage.Headers.Add(header.Key, header.Value);
                }
	        }
            HttpResponseMessage response;
            //send request 
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory!= null)
            {
                // The factory is consulted only when the caller passed no token, and it receives
                // the finished request, so it can base the token on the method, URL or headers.
                cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
            }
            if (cancellationToken.HasValue)
            {
                // ConfigAwait decides whether the rest of the method resumes on the captured
                // synchronization context.
                response = await proxy.Client.SendAsync(requestMessage,completionOption,cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                // This overload is used only when neither the caller nor the factory supplied a
                // token.
                response = await proxy.Client.SendAsync(requestMessage,completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            //build response object
            return new GetResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    
        /// <summary>
        /// Same flow as Get, plus a JSON body built from contentBody once the headers are in place.
        /// </summary>
        public virtual async Task<PutResponse> Put(string inviteUuid, PutRequestParameter contentBody, CancellationToken? cancellationToken = null ,HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string,string> additionalHeaders = null)
        {
            //build request url
            var requestUrl = Url;
            if (string.IsNullOrWhiteSpace(inviteUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter inviteUuid cannot be null or empty!");
            }
            requestUrl = requestUrl.Replace("{invite_uuid}", inviteUuid.ToString());
            //create http request
            var requestMessage = new HttpRequestMessage(new HttpMethod("PUT"), requestUrl);
            //add oauth api token to header
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            //add additional headers            
            if (additionalHeaders!= null) {
                foreach (var header in additionalHeaders)
                {                    
	                requestMessage.Headers.Add(header.Key, header.Value);
                }
	        }
            //validate inputs
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                // Validation runs only when a handler is set, and the handler only reports: the
                // body is still attached and sent afterwards. PutRequestParameter.Validate always
                // returns true, so this handler is never reached for that type. When a handler is
                // set, a null contentBody throws NullReferenceException at the Validate call.
                proxy.OnValidationError(contentBody);            
            }
            // When the request is sent, JsonMediaTypeFormatter serializes through Json.NET. That
            // runs PutRequestParameter's OnSerializing callback and writes its extra properties as
            // top-level fields.
            requestMessage.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            HttpResponseMessage response;
            //send request 
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory!= null)
            {
                // Unlike in Get, the factory here sees the request with its body already attached.
                cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
            }
            if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(requestMessage,completionOption,cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMessage,completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            //build response object
            return new PutResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    
        /// <summary>
        /// Same flow as Get with the DELETE method; DeleteResponse declares no Content override of
        /// its own.
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(string inviteUuid, CancellationToken? cancellationToken = null ,HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string,string> additionalHeaders = null)
        {
            //build request url
            var requestUrl = Url;
            if (string.IsNullOrWhiteSpace(inviteUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter inviteUuid cannot be null or empty!");
            }
            requestUrl = requestUrl.Replace("{invite_uuid}", inviteUuid.ToString());
            //create http request
            var requestMessage = new HttpRequestMessage(new HttpMethod("DELETE"), requestUrl);
            //add oauth api token to header
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            //add additional headers            
            if (additionalHeaders!= null) {
                foreach (var header in additionalHeaders)
                {                    
	                requestMessage.Headers.Add(header.Key, header.Value);
                }
	        }
            HttpResponseMessage response;
            //send request 
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory!= null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
            }
            if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(requestMessage,completionOption,cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMessage,completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            //build response object
            return new DeleteResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
