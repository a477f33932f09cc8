/*
 * Sends the collection-level scheduled-absence calls, a list read and a create, through the client
 * held in proxy, and exposes the per-item resource built over that same client. Both methods
 * follow one path: build the request on the relative path, attach the bearer token or throw, and
 * add extra headers. They then let the default token factory supply cancellation when the caller
 * gave none, send, and wrap the raw reply in a typed response whose own Content property does any
 * parsing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Threading;

namespace Melvimex.Communication.Api.Resources.ScheduledAbsences
{
    public class ScheduledAbsencesResourceType
    {
        private readonly ApiClient proxy;

        public Melvimex.Communication.Api.Resources.ScheduledAbsences.ScheduledAbsenceUuid.ScheduledAbsenceUuidResourceType ScheduledAbsenceUuid { get; private set; }
        
        internal ScheduledAbsencesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // The child shares this proxy, so a token or handler set on the client also reaches
            // per-item calls.
            this.ScheduledAbsenceUuid = new Melvimex.Communication.Api.Resources.ScheduledAbsences.ScheduledAbsenceUuid.ScheduledAbsenceUuidResourceType(proxy);
        }
        
        public string Url { get { return $"scheduled_absences"; } }


        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            String urlPath = $"scheduled_absences";
            
            
            HttpRequestMessage requestMessage = new HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), urlPath);
    
            // The token is checked before anything is sent, so a missing or empty token throws
            // InvalidOperationException and no request goes out.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Extra headers go into the request header collection, so a content header name such
            // as Content-Type is rejected by Add, and an Authorization entry would be a second
            // value for a header already set.
            if (additionalHeaders != null)
            {
                foreach(KeyValuePair<string,string> kvp in additionalHeaders)
                {
                    requestMessage.Headers.Add(kvp.Key, kvp.Value);
                }
            }
            
            // A caller's token always wins. The factory is asked only when none was passed, and it
            // receives the built request so its choice can depend on that request.
            if(!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }

            HttpResponseMessage responseMessage;
            if (cancellationToken.HasValue)
            {
                responseMessage = await this.proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value)
                    .ConfigureAwait(this.proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await this.proxy.Client.SendAsync(requestMessage, completionOption)
                    .ConfigureAwait(this.proxy.ConfigAwait);
            }

            // The reply is neither disposed nor status-checked here. A non-success code comes back
            // like any other, and its content stays open for the response's Content property to
            // parse later.
            return new GetResponse() {
                StatusCode = responseMessage.StatusCode,
                RawContent = responseMessage.Content,
                RawHeaders = responseMessage.Headers,
                ReasonPhrase = responseMessage.ReasonPhrase
            };
        }




        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            String urlPath = $"scheduled_absences";
            
            
            HttpRequestMessage requestMessage = new HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), urlPath);
    
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if (additionalHeaders != null)
            {
                foreach(KeyValuePair<string,string> kvp in additionalHeaders)
                {
                    requestMessage.Headers.Add(kvp.Key, kvp.Value);
                }
            }
            
	        // Validation runs only when a handler is set. A failing body is passed to the handler
	        // and still sent, and a null body throws here only in that case.
	        if (this.proxy.OnValidationError != null && !contentBody.Validate())
		        this.proxy.OnValidationError(contentBody);
            // JsonMediaTypeFormatter serializes with Json.NET, so the JsonProperty names and null
            // handling of the parameter class shape the sent JSON.
            requestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            // The factory runs after the body is attached, so it sees the complete request.
            if(!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }

            HttpResponseMessage responseMessage;
            if (cancellationToken.HasValue)
            {
                responseMessage = await this.proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value)
                    .ConfigureAwait(this.proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await this.proxy.Client.SendAsync(requestMessage, completionOption)
                    .ConfigureAwait(this.proxy.ConfigAwait);
            }

            return new PostResponse() {
                StatusCode = responseMessage.StatusCode,
                RawContent = responseMessage.Content,
                RawHeaders = responseMessage.Headers,
                ReasonPhrase = responseMessage.ReasonPhrase
            };
        }
    }
}
