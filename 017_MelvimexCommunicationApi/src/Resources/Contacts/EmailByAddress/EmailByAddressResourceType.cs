/*
 * Represents the contact-by-email endpoint and sends its GET. Get checks the address first and
 * escapes it into the URL template. It then requires an access token, adds the bearer and caller
 * headers, resolves a cancellation token and returns the unread reply as GetResponse.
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


namespace Melvimex.Communication.Api.Resources.Contacts.EmailByAddress
{
    public class EmailByAddressResourceType
    {
        readonly ApiClient proxy;
        
        
        internal EmailByAddressResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        public string Url
        {
            get
            {
                return "contacts/{email_address}";
            }
        }
        
        /// <summary>
        /// Get the Contact with the given email address
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns>Success</returns>
        public virtual async Task<GetResponse> Get(string emailAddress, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var _url = "contacts/{email_address}";
            // The address is checked before the token, so a blank address raises ArgumentException
            // even when no token is set; null, empty and whitespace-only values are all rejected.
            if (string.IsNullOrWhiteSpace((emailAddress == null) ? null : emailAddress.ToString()))
            { 
                throw new System.ArgumentException("Uri parameter emailAddress cannot be null or empty!");
            }
            _url = _url.Replace("{email_address}", Uri.EscapeDataString(emailAddress.ToString()));
            
            // Prepare request
            var _req = new HttpRequestMessage(new HttpMethod("GET"), _url);
            
            
            // Add OAuth header, if we do OAuth.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // Thrown when the token is null or empty; nothing is sent.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage _res;

            // Add additional headers
            if (additionalHeaders != null)
            {
                foreach (var _x in additionalHeaders)
                {
                    // A content header such as Content-Type, or a second Authorization, makes Add
                    // throw here.
                    _req.Headers.Add(_x.Key, _x.Value);
                }
            }

            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // Used only when no token was passed; it gets the finished request with the
                // escaped URL.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // The reply is returned whatever its status; a 404 or other error does not throw.
            if (cancellationToken != null)
                _res = await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                _res = await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // OK that's it, raw response coming out.
            return new GetResponse() { StatusCode = _res.StatusCode, RawContent = _res.Content, RawHeaders = _res.Headers, ReasonPhrase = _res.ReasonPhrase };
        }
    }
}
