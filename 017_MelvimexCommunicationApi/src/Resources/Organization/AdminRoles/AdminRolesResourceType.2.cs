/*
 * Reads all admin roles of the organization with one authenticated GET on
 * organization/admin_roles. The request carries the client's bearer token plus any caller headers.
 * It uses either the caller's cancellation token or one from DefaultCancelTokenFactory. The reply
 * comes back as a GetResponse whose AdminRole list is parsed only when Content is read.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.AdminRoles
{
    public class AdminRolesResourceType
    {
        private readonly ApiClient proxy;

        internal AdminRolesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get { return "organization/admin_roles"; }
        }


        /// <summary>
        /// Get all organization admin roles 
        /// </summary>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url = "organization/admin_roles";
            var request = new HttpRequestMessage(new HttpMethod("GET"), url);
            // A null or empty token throws InvalidOperationException before any request is sent.
            if(!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer "+ proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            HttpResponseMessage httpResponse;

            // Add additional headers
            if(additionalHeaders != null)
            {
                foreach(var headerFieldKeyValue in additionalHeaders)
                {
                    request.Headers.Add(headerFieldKeyValue.Key, headerFieldKeyValue.Value);
                }
            }

            // Set the cancel token if not already set
            if(cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // The factory runs only when the caller gives no token, and it gets the fully
                // built request.
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            if(cancellationToken != null)
            {
                // completionOption is passed through; with ResponseHeadersRead the roles are
                // downloaded only when Content is accessed.
                httpResponse = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // There is no status check here: a 401 or 500 still returns a GetResponse, whose
            // Content is then null.
            return new GetResponse { StatusCode = httpResponse.StatusCode, RawContent = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase };
        }


    }
}
