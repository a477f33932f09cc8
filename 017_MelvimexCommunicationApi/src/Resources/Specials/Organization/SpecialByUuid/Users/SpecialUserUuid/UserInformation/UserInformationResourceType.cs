/*
 * Reads and sets a user's special information below the special user path, using the ApiClient it
 * was given. Both methods fill the two identifiers into the template, add the bearer token and any
 * extra headers, and resolve a cancellation token. They send through the client's HttpClient and
 * wrap the reply unparsed. Put additionally runs the optional validation hook and attaches its
 * body as JSON before the token factory is consulted. The typed body is read later through each
 * response's Content property.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation
{
    /// <summary>
    /// Type of UserInformation Resource
    /// </summary>
    public class UserInformationResourceType
    {
        #region Private Members

        /// <summary>
        /// Supplies the token, HttpClient, cancel-token factory, validation hook and await mode
        /// used by both operations.
        /// </summary>
        private readonly ApiClient proxy;

        #endregion // Private Members

        #region Properties

        #endregion // Properties

        #region Construction/destruction/initialization

        /// <summary>
        /// Constructor
        /// </summary>
        internal UserInformationResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        #endregion // Construction/destruction/initialization

        #region Resource functions

        /// <summary>
        /// Get-url for the UserInformation Resource
        /// </summary>
        public string Url
        {
            get
            {
                // Template only; Get and Put each carry their own literal of this path.
                return "specials/organization/{special_uuid}/users/{special_user_uuid}/user_information";
            }
        }

        /// <summary>
        /// Retrieves the user special information that may later be used in messages
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <returns>Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation.GetResponse</returns>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string specialUuid, string specialUserUuid, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            // Both placeholders must be filled; each is checked just before its substitution.
            var url = "specials/organization/{special_uuid}/users/{special_user_uuid}/user_information";

            // Null, empty and whitespace-only values are rejected. When both identifiers are
            // blank, the error names specialUuid first.
            if (string.IsNullOrWhiteSpace(specialUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter specialUuid cannot be null or empty!");
            }
            url = url.Replace("{special_uuid}", specialUuid.ToString());
            if (string.IsNullOrWhiteSpace(specialUserUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter specialUserUuid cannot be null or empty!");
            }
            // Verbatim substitution. For example, "s1" and "u2" yield
            // specials/organization/s1/users/u2/user_information, relative to the HttpClient
            // BaseAddress.
            url = url.Replace("{special_user_uuid}", specialUserUuid.ToString());

            var httpMethod = new System.Net.Http.HttpMethod("GET");
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(httpMethod, url);

            // A null or empty token throws InvalidOperationException before anything is sent.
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
                    // Added after Authorization. Content headers such as Content-Type throw when
                    // added to request headers.
                    httpRequestMessage.Headers.Add(pair.Key, pair.Value);
                }
            }

            // The caller's token wins; otherwise the factory may supply one from the finished
            // request; with neither, the request cannot be cancelled.
            if (cancellationToken == null && this.proxy.DefaultCancelTokenFactory != null)
                    cancellationToken = this.proxy.DefaultCancelTokenFactory(httpRequestMessage);

            // Send actual request
            System.Net.Http.HttpResponseMessage responseMessage;
            if (cancellationToken != null)
            {
                // An error status is returned, not thrown, so callers must check StatusCode.
                responseMessage = await this.proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await this.proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
            }

            // Create response object
            var response = new Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation.GetResponse();
            // The body is left unparsed; GetResponse.Content deserializes it only for 200 OK.
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            return response;
        }


        /// <summary>
        /// Sets the user special information that may later be used in messages
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <returns>Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation.PutResponse</returns>
        public virtual async System.Threading.Tasks.Task<PutResponse> Put(string specialUuid, string specialUserUuid, PutRequestParameter contentBody, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            // Same path as Get; Put differs by its verb and JSON body.
            var url = "specials/organization/{special_uuid}/users/{special_user_uuid}/user_information";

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

            // PUT replaces the stored information with the body given in contentBody.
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

            // The hook runs only when a handler is registered; without one, the body is sent
            // unchecked.
            if (this.proxy.OnValidationError != null)
            {
                // A failing check reports the body to the handler, but sending continues unless
                // the handler throws. A null contentBody throws NullReferenceException here when a
                // handler is set.
                if (!contentBody.Validate())
                    this.proxy.OnValidationError(contentBody);
            }
            // JSON serialization uses the declared PutRequestParameter type, and the content is
            // attached before the token factory runs.
            httpRequestMessage.Content = new System.Net.Http.ObjectContent(typeof(Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation.PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            

            // The factory receives the request with its body already attached.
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
            var response = new Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation.PutResponse();
            // Status and headers are copied unchanged; the typed body is read through
            // PutResponse.Content.
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            return response;
        }

        #endregion // Resource functions
    }
}
