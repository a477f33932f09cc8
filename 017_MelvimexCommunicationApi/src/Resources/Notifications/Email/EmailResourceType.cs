/*
 * Reads and updates the caller's email notification setting with authenticated requests on the
 * shared client. Neither call has path parameters. Both demand an OAuth token, add the bearer and
 * caller headers, choose the caller's or the factory's cancellation token and wrap whatever comes
 * back. Put also validates its body when the client has a validation-error handler and sends the
 * body as JSON. Get's response parses a 200 OK body into GetOKContent.
 */
namespace Melvimex.Communication.Api.Resources.Notifications.Email
{
    public class EmailResourceType
    {
        /// <summary>
        /// Read at call time for the token, HttpClient, factory, validation handler and await
        /// setting.
        /// </summary>
        private readonly ApiClient proxy;
        
        internal EmailResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        /// <summary>
        /// Path used unchanged by both methods.
        /// </summary>
        public string Url => "notifications/email";
        
        
        /// <summary>
        /// Throws InvalidOperationException before sending if the client has no access token.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string llUrl = "notifications/email";
            var llHttpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), llUrl);
            
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                llHttpRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            if (additionalHeaders != null)
            {
                foreach (var llHeader in additionalHeaders)
                    llHttpRequest.Headers.Add(llHeader.Key, llHeader.Value);
            }
            
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(llHttpRequest);
            
            System.Net.Http.HttpResponseMessage llResponse;
            if (cancellationToken != null)
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // Other statuses return normally; the caller checks StatusCode or reads ContentOK,
            // which is null unless the status was 200 OK.
            return new GetResponse{ StatusCode = llResponse.StatusCode, RawContent = llResponse.Content, RawHeaders = llResponse.Headers, ReasonPhrase = llResponse.ReasonPhrase };
        }
        
        
        /// <summary>
        /// Sends the whole setting object as a JSON body.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<PutResponse> Put(PutRequestParameter contentBody, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string llUrl = "notifications/email";
            var llHttpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PUT"), llUrl);
            
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                llHttpRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            if (additionalHeaders != null)
            {
                foreach (var llHeader in additionalHeaders)
                    llHttpRequest.Headers.Add(llHeader.Key, llHeader.Value);
            }
            
            // Validation runs only when a handler is set. A failed check just passes the body to
            // the handler, and the request is still sent afterwards unless the handler throws.
            if (proxy.OnValidationError != null)
            {
                var llIsValid = contentBody.Validate();
                if (!llIsValid)
                    proxy.OnValidationError(contentBody);
            }
            // JsonMediaTypeFormatter uses Json.NET and honours the JsonProperty name, so a true
            // setting goes out as {"sendNotificationsDefault":true}.
            llHttpRequest.Content = new System.Net.Http.ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            // The factory runs after the JSON content is attached.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(llHttpRequest);
            
            System.Net.Http.HttpResponseMessage llResponse;
            if (cancellationToken != null)
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // PutResponse adds no parsing, so only the status tells whether the update succeeded.
            return new PutResponse{ StatusCode = llResponse.StatusCode, RawContent = llResponse.Content, RawHeaders = llResponse.Headers, ReasonPhrase = llResponse.ReasonPhrase };
        }
        
    }
}
