/*
 * Client-side wrapper for the "version" endpoint. VersionResourceType.Get sends an unauthenticated
 * GET through the shared ApiClient, after adding optional headers and a cancellation token. It
 * returns a GetResponse whose Content parses a 200 OK body into GetOKContent when first read.
 */
using System.Collections.Generic;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api;

namespace Melvimex.Communication.Api.Resources.Version
{
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        
        /// <summary>
        /// Lazy and cached. The first read after a 200 OK deserializes the body once. Other
        /// statuses return null and are checked again on each read, because null is not cached.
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
                    // Blocks synchronously on the async read, so with ResponseHeadersRead the
                    // download happens inside this getter.
                    _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                }
                return _typedContent;
            }
        }
        
        /// <summary>
        /// Null unless the status was OK.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get
            {
                return (Content as GetOKContent);
            }
        }
    }
    
    public class VersionResourceType
    {
        
        private readonly ApiClient proxy;
        
        internal VersionResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>Gets the URL of this endpoint</summary>
        public string Url
        {
            get
            {
                return "version";
            }
        }

        /// <summary>
        /// Needs no OAuth token and takes no query or path parameters. The reply is wrapped for any
        /// status, and only SendAsync failures such as cancellation surface as exceptions.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string uriPath = "version";
            System.Net.Http.HttpRequestMessage requestMsg = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), uriPath);
            if ((additionalHeaders != null))
            {
                foreach (KeyValuePair<string, string> header in additionalHeaders)
                {
                    requestMsg.Headers.Add(header.Key, header.Value);
                }
            }
            // A caller-supplied token takes priority, then the ApiClient's factory, which sees the
            // finished request. Otherwise no token is used.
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
    }
}
