/*
 * Represents the organization's enabled-services endpoint and sends its one operation, a POST that
 * creates an entry. The constructor passes the shared ApiClient to two child resources. Post
 * builds the request in a fixed order: the bearer header from the client's token, then caller
 * headers, an optional validation callback, the JSON body and a cancellation token. It returns the
 * unread reply wrapped in PostResponse, which decodes the body later.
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
using Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId;
using Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.ValidateAgbCode;

namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices
{
    public class MedvrijEnabledServicesResourceType
    {
        readonly ApiClient proxy;
        
        public Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.ValidateAgbCode.ValidateAgbCodeResourceType ValidateAgbCode { get; private set; }
        public Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId.MedvrijEnabledServiceIdResourceType MedvrijEnabledServiceId { get; private set; }
        
        internal MedvrijEnabledServicesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            ValidateAgbCode = new Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.ValidateAgbCode.ValidateAgbCodeResourceType(proxy);
            MedvrijEnabledServiceId = new Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId.MedvrijEnabledServiceIdResourceType(proxy);
        }
        
        public string Url
        {
            get
            {
                return "connected_services/organization/medvrij_enabled_services";
            }
        }
        
        /// <summary>
        /// Enable an MedVriJ mailbox for this organization.
        /// </summary>
        /// <returns>Created</returns>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Relative URI; HttpClient resolves it against its BaseAddress, so the client must
            // have one set.
            var _url = "connected_services/organization/medvrij_enabled_services";
            
            // Prepare request
            var _req = new HttpRequestMessage(new HttpMethod("POST"), _url);
            
                
            
            // Add OAuth header, if we do OAuth.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // A null or empty token stops the call before anything is sent; because the method
                // is async, the exception surfaces when the returned Task is awaited.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage _res;

            // Add additional headers
            if (additionalHeaders != null)
            {
                foreach (var _x in additionalHeaders)
                {
                    // HttpRequestHeaders.Add throws for content headers such as Content-Type, and
                    // for a second value of a single-value header such as Authorization, which was
                    // already set above.
                    _req.Headers.Add(_x.Key, _x.Value);
                }
            }

            // Serialize the input as JSON, and add it to the request
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);
            
            // The validation callback runs only when OnValidationError is set, and the request is
            // sent whether or not it reports a failure; with the callback set, a null contentBody
            // throws NullReferenceException. JsonMediaTypeFormatter writes the body with Json.NET,
            // so the JsonProperty names become the JSON keys.
            _req.Content = new ObjectContent(typeof(PostRequestParameter),contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // The factory gets the fully prepared request, headers and body included, and is
                // used only when the caller passed no token.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // SendAsync does not throw on error statuses, so callers must inspect StatusCode on
            // the returned PostResponse.
            if (cancellationToken != null)
                _res = await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                _res = await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // OK that's it, raw response coming out.
            return new PostResponse() { StatusCode = _res.StatusCode, RawContent = _res.Content, RawHeaders = _res.Headers, ReasonPhrase = _res.ReasonPhrase };
        }
    }
}
