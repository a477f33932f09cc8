/*
 * Maps "accounts/invites" onto a single POST call and holds an InviteByUuid child built from the
 * same ApiClient. Post checks that the client has an OAuth token, copies caller headers,
 * optionally validates the body and serializes it as JSON. It then chooses a cancellation token
 * and returns the status, headers and raw body wrapped in a PostResponse. Nothing is parsed here;
 * the response object's Content does that on demand.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Accounts.Invites
{
    using Melvimex.Communication.Api.Base;

    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591
    public class InvitesResourceType
    {
    
        /// <summary>
        /// Read on each call for the token, HttpClient, defaults and callbacks, and shared with the
        /// InviteByUuid child.
        /// </summary>
        private readonly ApiClient proxy;
    
        public Melvimex.Communication.Api.Resources.Accounts.Invites.InviteByUuid.InviteByUuidResourceType InviteByUuid { get; private set; }
    
        internal InvitesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
                        this.InviteByUuid = new Melvimex.Communication.Api.Resources.Accounts.Invites.InviteByUuid.InviteByUuidResourceType(proxy);
        }

    
        public string Url
        {
            get
            {
                return "accounts/invites";
            }
        }
         
    
        /// <summary>
        /// Invite an account. If this account was invited before within 6 months, another invite email will be sent, else a new account will be returned but no invite email will be sent.<br />This endpoint does not guarantee idempotence and can send an additional email with an invitation.
        /// </summary>
        /// <param name="contentBody">Request that can be used to invite an account</param>
        /// <returns>
        /// OK
        /// </returns>
        public virtual async System.Threading.Tasks.Task<PostResponse> Post(PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            var url = "accounts/invites";
            
            var httpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url);
            // A null or empty token throws InvalidOperationException before any network traffic.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequest.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken); 
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            System.Net.Http.HttpResponseMessage httpResponse;
            
            // Added after Authorization, so a caller entry with that name does not replace the
            // bearer value.
            if (additionalHeaders != null)
            {
                foreach (var headerKvp in additionalHeaders)
                {
                    httpRequest.Headers.Add(headerKvp.Key, headerKvp.Value);
                }
            }
            // Validation only advises: it runs only when OnValidationError is set and reports a
            // failing body, and the request is then sent anyway unless the handler throws. With
            // the handler set, a null body throws NullReferenceException here.
            if (proxy.OnValidationError != null && !contentBody.Validate()) { proxy.OnValidationError(contentBody); }
            // Json.NET, via JsonMediaTypeFormatter, writes the body under its JsonProperty key
            // names.
            httpRequest.Content = new System.Net.Http.ObjectContent(typeof(PostRequestParameter),contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
    
    
            // Runs after the body is attached; an explicit token wins, and a null from the factory
            // means the send uses no token.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest); }    
            if (cancellationToken.HasValue)
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
    
            // Non-success statuses come back as a normal result rather than as an exception.
            return new PostResponse
            {
                StatusCode = httpResponse.StatusCode,
                RawContent = httpResponse.Content,
                RawHeaders = httpResponse.Headers,
                ReasonPhrase = httpResponse.ReasonPhrase
            };
        }
        
    }
    #pragma warning restore 1591
}
