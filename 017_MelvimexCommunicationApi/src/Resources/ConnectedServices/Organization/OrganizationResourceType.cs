/*
 * Represents the organization level of connected services. It owns the enabled-services child
 * resource, built with the same ApiClient, and sends the GET that lists the organization's
 * connected services. Get sets the bearer header from the client's token, adds caller headers,
 * picks a cancellation token and sends. It returns the unread reply as GetResponse, which decodes
 * the body only when Content is read.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices;

namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization
{
    public class OrganizationResourceType
    {
        readonly ApiClient proxy;
        
        public Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServicesResourceType MedvrijEnabledServices { get; private set; }
        
        internal OrganizationResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            MedvrijEnabledServices = new Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServicesResourceType(proxy);
        }
        
        public string Url
        {
            get
            {
                return "connected_services/organization";
            }
        }
        
        /// <summary>
        /// Get a list of all connected services for this organization.
        /// </summary>
        /// <returns>Success</returns>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Fixed relative path with no query; it matches Url and is resolved against the
            // HttpClient's BaseAddress.
            var _url = "connected_services/organization";
            
            // Prepare request
            var _req = new HttpRequestMessage(new HttpMethod("GET"), _url);
            
            
            // Add OAuth header, if we do OAuth.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // Thrown before sending when the token is null or empty; because the method is
                // async, callers see it on await.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage _res;

            // Add additional headers
            if (additionalHeaders != null)
            {
                foreach (var _x in additionalHeaders)
                {
                    // Caller headers go on after Authorization, so supplying Authorization again,
                    // or a content header such as Content-Type, makes Add throw.
                    _req.Headers.Add(_x.Key, _x.Value);
                }
            }

            // A caller's token, even CancellationToken.None, takes precedence; the factory is
            // asked only when the argument is null.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // The response is not checked or disposed here; error statuses come back as a normal
            // GetResponse.
            if (cancellationToken != null)
                _res = await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                _res = await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // OK that's it, raw response coming out.
            return new GetResponse() { StatusCode = _res.StatusCode, RawContent = _res.Content, RawHeaders = _res.Headers, ReasonPhrase = _res.ReasonPhrase };
        }
    }
}
