/*
 * Client-side wrapper for the trusted-device endpoint. Get and Delete both target "trusted_device"
 * and identify the device only through an optional device_removal_token query parameter. Neither
 * adds an Authorization header. Each applies any extra headers and a cancellation token, then
 * sends through the shared ApiClient's HttpClient. Get returns a GetResponse that parses a 200 OK
 * body into browser and operating-system names when Content is first read. Delete returns the raw
 * reply.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api;
using System.Web;

namespace Melvimex.Communication.Api.Resources.TrustedDevice
{
    
    /// <summary>
    /// Has no typed content, so a caller checks StatusCode or reads RawContent directly.
    /// </summary>
    public class DeleteResponse : Melvimex.Communication.Api.Base.Response
    {
    }
    
    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        
        /// <summary>
        /// Static validators are shared by every GetOKContent instance.
        /// </summary>
        public static ValidatorString BrowserName_Validator = new ValidatorString(null, null, null, true);
        
        [JsonPropertyAttribute("browserName")]
        public string BrowserName { get; set; }
        
        public static ValidatorString OperatingSystem_Validator = new ValidatorString(null, null, null, true);
        
        [JsonPropertyAttribute("operatingSystem")]
        public string OperatingSystem { get; set; }
        
        /// <summary>
        /// Returns true only when both fields pass. If BrowserName fails, OperatingSystem is not
        /// checked.
        /// </summary>
        public bool Validate()
        {
            return (BrowserName_Validator.Validate(BrowserName) && OperatingSystem_Validator.Validate(OperatingSystem));
        }
    }
    
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        
        /// <summary>
        /// Parses the body only for a 200 OK and caches a non-null result. For other statuses it
        /// returns null each time and checks the status again on every read.
        /// </summary>
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                if ((_typedContent != null))
                {
                    return _typedContent;
                }
                System.Net.HttpStatusCode status = StatusCode;
                if ((status == System.Net.HttpStatusCode.OK))
                {
                    // The synchronous wait means the first read of Content may block while the
                    // body is downloaded and deserialized.
                    _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                }
                return _typedContent;
            }
        }
        
        public virtual GetOKContent ContentOK
        {
            get
            {
                return (Content as GetOKContent);
            }
        }
    }
    
    public class TrustedDeviceResourceType
    {
        
        private readonly ApiClient proxy;
        
        internal TrustedDeviceResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>Gets the URL of this endpoint</summary>
        public string Url
        {
            get
            {
                return "trusted_device";
            }
        }

        /// <summary>
        /// Sends a GET without authentication. A null or whitespace token sends the bare path
        /// "trusted_device", so the server receives no device identifier at all.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string deviceRemovalToken, System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string uriPath = "trusted_device";
            string query = string.Empty;
            // Because query starts empty, no "&" is prefixed. A token of "x/y+z" becomes
            // "device_removal_token=x%2fy%2bz" after HttpUtility.UrlEncode, which keeps the "/"
            // and "+" from being misread.
            query += string.IsNullOrWhiteSpace((deviceRemovalToken == null) ? null : ApiClient.GetAsString(deviceRemovalToken)) ? "" : (query.Any() ? "&" : "") + "device_removal_token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(deviceRemovalToken));
            uriPath += query.Any() ? "?" + query : "";
            System.Net.Http.HttpRequestMessage requestMsg = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), uriPath);
            if ((additionalHeaders != null))
            {
                foreach (KeyValuePair<string, string> header in additionalHeaders)
                {
                    // HttpRequestHeaders.Add throws for content headers and malformed names, so
                    // such entries fail the call before it is sent.
                    requestMsg.Headers.Add(header.Key, header.Value);
                }
            }
            // The caller's token wins. Otherwise the factory, if set, is given the built request
            // to produce one.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(requestMsg);
            HttpResponseMessage response;
            if ((cancellationToken.HasValue))
            {
                response = await proxy.Client.SendAsync(requestMsg, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMsg, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            return new GetResponse() {
                StatusCode = response.StatusCode, 
                RawContent = response.Content, 
                RawHeaders = response.Headers, 
                ReasonPhrase = response.ReasonPhrase
            };
        }

        /// <summary>
        /// Builds the same query as Get but with the DELETE verb and no body. It also has no
        /// Authorization header, and it returns the reply for any status.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<DeleteResponse> Delete(string deviceRemovalToken, System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string uriPath = "trusted_device";
            string query = string.Empty;
            query += string.IsNullOrWhiteSpace((deviceRemovalToken == null) ? null : ApiClient.GetAsString(deviceRemovalToken)) ? "" : (query.Any() ? "&" : "") + "device_removal_token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(deviceRemovalToken));
            // When the token is blank the query is empty and no "?" is appended, so the DELETE
            // goes to the bare collection path.
            uriPath += query.Any() ? "?" + query : "";
            System.Net.Http.HttpRequestMessage requestMsg = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("DELETE"), uriPath);
            if ((additionalHeaders != null))
            {
                foreach (KeyValuePair<string, string> header in additionalHeaders)
                {
                    requestMsg.Headers.Add(header.Key, header.Value);
                }
            }
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(requestMsg);
            HttpResponseMessage response;
            if ((cancellationToken.HasValue))
            {
                response = await proxy.Client.SendAsync(requestMsg, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMsg, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Only the status, headers, reason phrase and unread content are kept, and nothing is
            // parsed here.
            return new DeleteResponse() {
                StatusCode = response.StatusCode, 
                RawContent = response.Content, 
                RawHeaders = response.Headers, 
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
