/*
 * Reads, sets and removes the special information of one user within one special, each with a
 * single authenticated request to the same path. Get, Put and Delete all fill both identifiers
 * into the template, add the bearer token from the shared ApiClient and any extra headers, and
 * resolve a cancellation token. They send through the client's HttpClient and wrap the reply in
 * their own response type. Put also optionally validates its body and serializes it as JSON. The
 * nested UserInformation resource shares the same ApiClient.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid
{
    /// <summary>
    /// Type of SpecialUserUuid Resource
    /// </summary>
    public class SpecialUserUuidResourceType
    {
        #region Private Members

        /// <summary>
        /// Shared state for all three operations and the child resource; OAuthAccessToken must be
        /// set before any call.
        /// </summary>
        private readonly ApiClient proxy;

        #endregion // Private Members

        #region Properties

        #region Resources

        /// <summary>
        /// UserInformation Resource
        /// </summary>
        public Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation.UserInformationResourceType UserInformation { get; private set; }

        #endregion // Resources

        #endregion // Properties

        #region Construction/destruction/initialization

        /// <summary>
        /// Constructor
        /// </summary>
        internal SpecialUserUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

            // Created once with the same ApiClient, so its requests use the same token and
            // HttpClient.
            this.UserInformation = new Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation.UserInformationResourceType(proxy);
        }

        #endregion // Construction/destruction/initialization

        #region Resource functions

        /// <summary>
        /// Get-url for the SpecialUserUuid Resource
        /// </summary>
        public string Url
        {
            get
            {
                // Template with both placeholders unfilled; each method keeps its own copy of this
                // literal.
                return "specials/organization/{special_uuid}/users/{special_user_uuid}";
            }
        }

        /// <summary>
        /// Retrieving the special user entity
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <returns>Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.GetResponse</returns>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string specialUuid, string specialUserUuid, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            // Both placeholders must be replaced before the request is built; each is checked and
            // substituted in turn.
            var url = "specials/organization/{special_uuid}/users/{special_user_uuid}";

            // The first identifier is checked first. When both are blank, the error names
            // specialUuid.
            if (string.IsNullOrWhiteSpace(specialUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!");
            }
            // Inserted verbatim. For example, specialUuid "s1" and specialUserUuid "u2" produce
            // specials/organization/s1/users/u2.
            url = url.Replace("{special_uuid}", specialUuid.ToString());
            // The second check runs only after the first placeholder is filled; a failure here
            // still throws before any request exists.
            if (string.IsNullOrWhiteSpace(specialUserUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter specialUserUuid cannot be null or empty!");
            }
            url = url.Replace("{special_user_uuid}", specialUserUuid.ToString());

            var httpMethod = new System.Net.Http.HttpMethod("GET");
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(httpMethod, url);

            // A null or empty token throws InvalidOperationException, so nothing is sent
            // unauthenticated.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Next add additional headers
            if (additionalHeaders != null)
            {
                foreach (var pair in additionalHeaders)
                {
                    // Each extra header is added after Authorization. Content headers such as
                    // Content-Type throw here, because they belong on request content.
                    httpRequestMessage.Headers.Add(pair.Key, pair.Value);
                }
            }

            // A caller-supplied token always wins. The factory is consulted only when none was
            // given, and it receives the fully built request.
            if (cancellationToken == null && this.proxy.DefaultCancelTokenFactory != null)
                    cancellationToken = this.proxy.DefaultCancelTokenFactory(httpRequestMessage);

            // Send actual request
            System.Net.Http.HttpResponseMessage responseMessage;
            if (cancellationToken != null)
            {
                // Non-success statuses come back as a normal response rather than an exception.
                responseMessage = await this.proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await this.proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
            }

            // Create response object
            var response = new Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.GetResponse();
            // Only copies are taken here; the body stays unparsed in RawContent until the typed
            // Content property is read.
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            return response;
        }


        /// <summary>
        /// Sets the special information to this user.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <returns>Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.PutResponse</returns>
        public virtual async System.Threading.Tasks.Task<PutResponse> Put(string specialUuid, string specialUserUuid, PutRequestParameter contentBody, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            // Same path as Get; only the verb and the JSON body differ.
            var url = "specials/organization/{special_uuid}/users/{special_user_uuid}";

            if (string.IsNullOrWhiteSpace(specialUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!");
            }
            url = url.Replace("{special_uuid}", specialUuid.ToString());
            if (string.IsNullOrWhiteSpace(specialUserUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter specialUserUuid cannot be null or empty!");
            }
            url = url.Replace("{special_user_uuid}", specialUserUuid.ToString());

            // The verb is the only thing that changes between Get, Put and Delete on this path.
            var httpMethod = new System.Net.Http.HttpMethod("PUT");
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(httpMethod, url);

            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Next add additional headers
            if (additionalHeaders != null)
            {
                foreach (var pair in additionalHeaders)
                {
                    httpRequestMessage.Headers.Add(pair.Key, pair.Value);
                }
            }

            // Validation runs only when a handler is registered. With no handler, the body is sent
            // unchecked.
            if (this.proxy.OnValidationError != null)
            {
                // A failed check calls the handler with the body, but the request still goes out
                // unless the handler throws. A null contentBody throws NullReferenceException here
                // when a handler is set.
                if (!contentBody.Validate())
                    this.proxy.OnValidationError(contentBody);
            }
            // The body is serialized as JSON under its declared type, and the request content is
            // set before the token factory runs, so the factory sees the body too.
            httpRequestMessage.Content = new System.Net.Http.ObjectContent(typeof(Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            

            // Ordering matters: the factory gets the request after the body is attached.
            if (cancellationToken == null && this.proxy.DefaultCancelTokenFactory != null)
                    cancellationToken = this.proxy.DefaultCancelTokenFactory(httpRequestMessage);

            // Send actual request
            System.Net.Http.HttpResponseMessage responseMessage;
            if (cancellationToken != null)
            {
                responseMessage = await this.proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await this.proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
            }

            // Create response object
            var response = new Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.PutResponse();
            // Put status and headers are mapped the same way as Get; the typed body is left to
            // PutResponse.
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            return response;
        }


        /// <summary>
        /// Removes the special sender information from this user
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <returns>Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.DeleteResponse</returns>
        public virtual async System.Threading.Tasks.Task<DeleteResponse> Delete(string specialUuid, string specialUserUuid, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            // Delete sends no body; apart from the verb, it matches the Get flow.
            var url = "specials/organization/{special_uuid}/users/{special_user_uuid}";

            if (string.IsNullOrWhiteSpace(specialUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!");
            }
            url = url.Replace("{special_uuid}", specialUuid.ToString());
            if (string.IsNullOrWhiteSpace(specialUserUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter specialUserUuid cannot be null or empty!");
            }
            url = url.Replace("{special_user_uuid}", specialUserUuid.ToString());

            // DELETE on the user path; the reply has no typed content.
            var httpMethod = new System.Net.Http.HttpMethod("DELETE");
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(httpMethod, url);

            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Next add additional headers
            if (additionalHeaders != null)
            {
                foreach (var pair in additionalHeaders)
                {
                    httpRequestMessage.Headers.Add(pair.Key, pair.Value);
                }
            }

            // The same rule applies: an explicit token first, then the factory, then no
            // cancellation.
            if (cancellationToken == null && this.proxy.DefaultCancelTokenFactory != null)
                    cancellationToken = this.proxy.DefaultCancelTokenFactory(httpRequestMessage);

            // Send actual request
            System.Net.Http.HttpResponseMessage responseMessage;
            if (cancellationToken != null)
            {
                responseMessage = await this.proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await this.proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
            }

            // Create response object
            var response = new Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.DeleteResponse();
            // The DeleteResponse exposes the body only through RawContent, because its Content is
            // always null.
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            // The response is returned even when the status reports a failure, so callers must
            // check StatusCode.
            return response;
        }

        #endregion // Resource functions
    }
}
