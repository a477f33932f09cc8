/*
 * Sends authenticated PUT, DELETE and GET requests for a single personal contact, addressed by
 * putting the caller's identifier in place of {contact_uuid}. All three build the request the same
 * way: check the identifier, add the bearer token from the shared ApiClient, add extra headers,
 * pick a cancellation token, then send and wrap the status, headers and body without checking for
 * success. Only Put attaches a body, serialized to JSON after an optional validation callback that
 * does not stop the send. Parsing of the reply is left to the wrapper types.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;


namespace Melvimex.Communication.Api.Resources.Contacts.Personal.ContactByUuid {
    public class ContactByUuidResourceType {
        private readonly ApiClient proxy;
        internal ContactByUuidResourceType(ApiClient proxy) {
            this.proxy = proxy;
        }
        public string Url { get { return "contacts/personal/{contact_uuid}"; } }        
        /// <summary>
        /// Replaces the contact at contacts/personal/{id}. A null, empty or whitespace contactUuid
        /// throws ArgumentException before the token is checked.
        /// </summary>
        public virtual async Task<PutResponse> Put(string contactUuid, PutRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {            
            string processedUrl = "contacts/personal/{contact_uuid}" ;
            
            if (string.IsNullOrWhiteSpace(contactUuid?.ToString()))
                throw new System.ArgumentException("Uri parameter contactUuid cannot be null or empty!");
            // The identifier is substituted exactly as given, so the Url property keeps the
            // template rather than the final path.
            processedUrl = processedUrl.Replace("{contact_uuid}", contactUuid.ToString());
            
            var request = new HttpRequestMessage(new HttpMethod("PUT"), processedUrl);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");            
            if (additionalHeaders != null) {
                foreach (KeyValuePair<string, string> header in additionalHeaders) {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            // The callback fires only when it is set and the body fails Validate. The request is
            // sent afterwards either way, so a handler that wants to stop the call has to throw.
            if (proxy.OnValidationError != null && !contentBody.Validate()) {
                proxy.OnValidationError(contentBody);
            }

            // JsonMediaTypeFormatter serializes with Json.NET, honouring the JsonProperty names
            // and dropping null properties. A body with only FullName set therefore goes out as
            // {"fullName":...}.
            request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());
            // This runs after the content is attached, so the factory sees the complete request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(request);
            HttpResponseMessage response;
            // ConfigAwait decides whether the continuation resumes on the captured context; it
            // comes from the shared client, so every call behaves alike.
            if (cancellationToken.HasValue) response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            return  new PutResponse { 
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
        /// <summary>
        /// Deletes the contact, with the same identifier and token checks as Put but no body and no
        /// validation step.
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(string contactUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {            
            string processedUrl = "contacts/personal/{contact_uuid}" ;
            
            if (string.IsNullOrWhiteSpace(contactUuid?.ToString()))
                throw new System.ArgumentException("Uri parameter contactUuid cannot be null or empty!");
            processedUrl = processedUrl.Replace("{contact_uuid}", contactUuid.ToString());
            
            var request = new HttpRequestMessage(new HttpMethod("DELETE"), processedUrl);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");            
            if (additionalHeaders != null) {
                foreach (KeyValuePair<string, string> header in additionalHeaders) {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(request);
            HttpResponseMessage response;
            if (cancellationToken.HasValue) response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            return  new DeleteResponse { 
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
        /// <summary>
        /// Fetches one contact; the GetResponse wrapper parses the body only when the status is
        /// 200.
        /// </summary>
        public virtual async Task<GetResponse> Get(string contactUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {            
            string processedUrl = "contacts/personal/{contact_uuid}" ;
            
            if (string.IsNullOrWhiteSpace(contactUuid?.ToString()))
                throw new System.ArgumentException("Uri parameter contactUuid cannot be null or empty!");
            processedUrl = processedUrl.Replace("{contact_uuid}", contactUuid.ToString());
            
            var request = new HttpRequestMessage(new HttpMethod("GET"), processedUrl);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");            
            if (additionalHeaders != null) {
                foreach (KeyValuePair<string, string> header in additionalHeaders) {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(request);
            HttpResponseMessage response;
            if (cancellationToken.HasValue) response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            return  new GetResponse { 
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
