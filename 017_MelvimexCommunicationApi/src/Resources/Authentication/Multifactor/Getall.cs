/*
 * Fetches the in-app authentication factors with an authenticated GET to the relative path
 * authentication/multifactor. It also groups the Token, Setup, Backupcodes and FactorByUuid
 * resources, which all share one ApiClient. MultifactorResourceType.Get builds the request, adds
 * the bearer token and any extra headers, picks a cancellation token, sends through proxy.Client
 * and wraps the raw reply in a GetResponse. GetResponse parses the body into GetOKContent only
 * when Content is first read and the status is 200, then caches it.
 */
namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Http;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Threading;
    using System.Threading.Tasks;
    using Melvimex.Communication;
    using Melvimex.Communication.Api.Base;
    
    /// <summary>
    /// 200 OK
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// In app authentication factors.
        /// </summary>
        [JsonProperty("factors")]
        public ICollection<Melvimex.Communication.Api.Models.AuthFactor> Factors { get; set; }
        
        /// <summary>
        /// Static, so one validator is shared by every GetOKContent; Validate hands it the Factors
        /// collection as a whole.
        /// </summary>
        public static ValidatorArray Factors_Validator = new ValidatorArray(null, null, false, true);
    
        /// <summary>
        /// Validate the content against the validator JSON schema, returns true when content is validated
        /// </summary>
        public bool Validate()
        {
            // Factors is the only field, so the content is valid exactly when this validator
            // accepts it; nothing is checked unless a caller invokes Validate.
            return Factors_Validator.Validate(this.Factors);
        }
    }
    
    /// <summary>
    /// <para>Response data for the GET operation</para>
    /// <para>Possible HTTP status codes:</para>
    /// <para>200: OK</para>
    /// </summary>
    public class GetResponse : Response
    {
        /// <summary>
        /// Holds the parsed body after the first successful read, so later reads of Content return
        /// the same object instead of reading RawContent again.
        /// </summary>
        private ResponseContent _typedContent;
        public override ResponseContent Content
        {
            get
            {
                // Lazy
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                
                // Only status 200 maps to a typed body. For any other status _typedContent stays
                // null, Content returns null, and this switch runs again on every access.
                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Reads and deserializes the JSON synchronously by blocking on the task,
                        // so the first access can wait on network I/O if Get used
                        // ResponseHeadersRead.
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
            
                return _typedContent;
            }
        }
        
        /// <summary>
        /// The cast yields null for any status other than 200, because Content is then null.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get { return this.Content as GetOKContent; }
        }
    }
    
    public class MultifactorResourceType
    {
        private readonly ApiClient proxy;
        
        public Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token.TokenResourceType Token { get; private set; }
        
        public Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.SetupResourceType Setup { get; private set; }
        
        public Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes.BackupcodesResourceType Backupcodes { get; private set; }
        
        public Melvimex.Communication.Api.Resources.Authentication.Multifactor.FactorByUuid.FactorByUuidResourceType FactorByUuid { get; private set; }
        
        /// <summary>
        /// All four child resources receive this same ApiClient, so its access token, cancellation
        /// factory and HttpClient apply to every nested call.
        /// </summary>
        internal MultifactorResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Token = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token.TokenResourceType(proxy);
            this.Setup = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.SetupResourceType(proxy);
            this.Backupcodes = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes.BackupcodesResourceType(proxy);
            this.FactorByUuid = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.FactorByUuid.FactorByUuidResourceType(proxy);
        }
        
        
        public string Url
        {
            get
            {
                return "authentication/multifactor";
            }
        }
        
        
        /// <summary>
        /// Get Operation
        /// </summary>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = this.Url;
    
            var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), path);
    
            // The token is read at call time, and the method throws before anything is sent when
            // the token is null or empty.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            // Headers are added to the request headers collection; a name HttpRequestHeaders
            // rejects, such as a content header, makes Add throw before sending.
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }
            }
            
            // An explicitly passed token wins. Otherwise the client's factory, if set, is called
            // with the fully built request; with neither, the request is sent without
            // cancellation.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }
    
            HttpResponseMessage responseMessage;
            if (cancellationToken.HasValue)
            {
                responseMessage = await this.proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await this.proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
            }
            
            // The status is not checked, so error replies are returned rather than thrown; the
            // content is handed over unread and parsed later by GetResponse.Content.
            return new GetResponse
            {
                StatusCode = responseMessage.StatusCode,
                RawContent = responseMessage.Content,
                RawHeaders = responseMessage.Headers,
                ReasonPhrase = responseMessage.ReasonPhrase,
            };
        }
    }
}
