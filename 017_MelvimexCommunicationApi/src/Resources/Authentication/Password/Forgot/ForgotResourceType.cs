/*
 * Handles password recovery with three calls to authentication/password/forgot. Post sends an
 * email address as a form-encoded body. Get passes a token in the query string and returns the
 * account details, parsed into GetOKContent. Put sends a reset token, a new password and an
 * optional recovery code as JSON. None of the calls adds an Authorization header. Each builds the
 * request, adds extra headers, picks a cancellation token and wraps the raw reply the same way.
 * Only GetResponse parses a body, lazily and only for status 200.
 */
namespace Melvimex.Communication.Api.Resources.Authentication.Password.Forgot
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Http;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using Melvimex.Communication;
    using Melvimex.Communication.Api.Base;
    
    /// <summary>
    /// <para>Response data for the POST operation</para>
    /// <para>Possible HTTP status codes:</para>
    /// <para>200: </para>
    /// </summary>
    public class PostResponse : Response
    {
    }
    
    /// <summary>
    /// 200 OK
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Email address
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }
        
        public static ValidatorString Email_Validator = new ValidatorString(
            255,
            null,
            @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$",
            true
            );
    
        /// <summary>
        /// Type of account
        /// </summary>
        [JsonProperty("accountType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EAccountType AccountType { get; set; }
        
        public static ValidatorBase AccountType_Validator = new ValidatorBase(true);
    
        /// <summary>
        /// Organization under which the user is managed
        /// </summary>
        [JsonProperty("organization", NullValueHandling = NullValueHandling.Ignore)]
        public string Organization { get; set; }
        
        /// <summary>
        /// Like the validators of the other fields marked NullValueHandling.Ignore, this one is
        /// built with false.
        /// </summary>
        public static ValidatorString Organization_Validator = new ValidatorString(null, null, null, false);
    
        /// <summary>
        /// DateTime indicating when the recovery email was sent
        /// </summary>
        [JsonProperty("recoverySent", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? RecoverySent { get; set; }
        
        /// <summary>
        /// Nullable, so a missing or null recoverySent leaves it null rather than a default date.
        /// </summary>
        public static ValidatorBase RecoverySent_Validator = new ValidatorBase(false);
    
        /// <summary>
        /// Label of the source system
        /// </summary>
        [JsonProperty("recoveryLabel", NullValueHandling = NullValueHandling.Ignore)]
        public string RecoveryLabel { get; set; }
        
        public static ValidatorString RecoveryLabel_Validator = new ValidatorString(null, null, null, false);
    
        /// <summary>
        /// Subject of the recovery message
        /// </summary>
        [JsonProperty("recoveryMessageSubject", NullValueHandling = NullValueHandling.Ignore)]
        public string RecoveryMessageSubject { get; set; }
        
        public static ValidatorString RecoveryMessageSubject_Validator = new ValidatorString(null, null, null, false);
    
        /// <summary>
        /// A boolean indicating whether a recovery code is mandatory before recovery can take place
        /// </summary>
        [JsonProperty("recoveryCodeMandatory")]
        public bool RecoveryCodeMandatory { get; set; }
        
        /// <summary>
        /// A plain bool: if the JSON omits recoveryCodeMandatory it stays false, so a missing value
        /// and an explicit false look the same.
        /// </summary>
        public static ValidatorBase RecoveryCodeMandatory_Validator = new ValidatorBase(true);
    
        /// <summary>
        /// Validate the content against the validator JSON schema, returns true when content is validated
        /// </summary>
        public bool Validate()
        {
            // Checks only the three fields whose validators were built with true, stopping at the
            // first failure.
            return Email_Validator.Validate(this.Email)
                && AccountType_Validator.Validate(this.AccountType)
                && RecoveryCodeMandatory_Validator.Validate(this.RecoveryCodeMandatory);
        }
    }
    
    /// <summary>
    /// <para>Response data for the GET operation</para>
    /// <para>Possible HTTP status codes:</para>
    /// <para>200: </para>
    /// </summary>
    public class GetResponse : Response
    {
        /// <summary>
        /// Caches the parsed body; Content explains when it stays null.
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
                
                // Only 200 yields GetOKContent. Other codes leave Content and ContentOK null, and
                // the switch runs again on each access.
                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks until the body is read and deserialized, which can wait on the
                        // network when Get used ResponseHeadersRead.
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
            
                return _typedContent;
            }
        }
        
        /// <summary>
        /// Null unless the status was 200 and the body parsed.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get { return this.Content as GetOKContent; }
        }
    }
    
    /// <summary>
    /// <para>Response data for the PUT operation</para>
    /// <para>Possible HTTP status codes:</para>
    /// <para>200: </para>
    /// </summary>
    public class PutResponse : Response
    {
    }
    
    public class ForgotResourceType
    {
        /// <summary>
        /// The same ApiClient serves all three calls; only its Client, DefaultCancelTokenFactory,
        /// ConfigAwait and OnValidationError are read here.
        /// </summary>
        private readonly ApiClient proxy;
        
        internal ForgotResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        
        /// <summary>
        /// Shared by all three operations, and relative, so Client needs a BaseAddress.
        /// </summary>
        public string Url
        {
            get
            {
                return "authentication/password/forgot";
            }
        }
        
        
        /// <summary>
        /// Post Operation
        /// </summary>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = this.Url;
    
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), path);
    
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }
            }
            
            
            // The body is form-url-encoded rather than JSON, and no Validate or OnValidationError
            // step runs for it. CreateFormUrlEncoded drops entries whose string value is null or
            // whitespace, so if EmailAddress converts to such a value the form is sent empty.
            requestMessage.Content = contentBody.CreateFormUrlEncoded();
            
            // As in the other operations, an explicitly passed token takes precedence and the
            // factory runs only when none was passed.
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
            
            // No status check; the unread content goes into PostResponse, which defines no typed
            // parsing.
            return new PostResponse
            {
                StatusCode = responseMessage.StatusCode,
                RawContent = responseMessage.Content,
                RawHeaders = responseMessage.Headers,
                ReasonPhrase = responseMessage.ReasonPhrase,
            };
        }
        
        /// <summary>
        /// Get Operation
        /// </summary>
        public virtual async Task<GetResponse> Get(string token, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = this.Url;
            // queryString is empty here, so Any() is false when the token is appended and no '&'
            // precedes it.
            string queryString = string.Empty;
            // A null or whitespace token adds nothing, and the request goes to the bare path.
            // Otherwise, if GetAsString returns 'a b/c', the query becomes 'token=a+b%2fc', since
            // HttpUtility.UrlEncode turns spaces into '+' and escapes '/' in lowercase hex.
            queryString += string.IsNullOrWhiteSpace(token == null ? null : ApiClient.GetAsString(token))
                ? ""
                : ((queryString.Any()? "&" : "") + "token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(token)));
            // '?' is added only when a parameter was written, giving for example
            // 'authentication/password/forgot?token=a+b%2fc'.
            path += queryString.Any() ? "?" + queryString : "";
    
            var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), path);
    
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }
            }
            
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
            
            // Returned regardless of status; GetResponse parses the body only when its Content is
            // read.
            return new GetResponse
            {
                StatusCode = responseMessage.StatusCode,
                RawContent = responseMessage.Content,
                RawHeaders = responseMessage.Headers,
                ReasonPhrase = responseMessage.ReasonPhrase,
            };
        }
        
        /// <summary>
        /// Put Operation
        /// </summary>
        public virtual async Task<PutResponse> Put(PutRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = this.Url;
    
            var requestMessage = new HttpRequestMessage(new HttpMethod("PUT"), path);
    
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }
            }
            
            // Validation runs only when an OnValidationError handler is set and does not stop the
            // request: a body failing ResetToken or Password is reported, then sent anyway.
            if (this.proxy.OnValidationError != null && !contentBody.Validate())
            {
                        this.proxy.OnValidationError(contentBody);
            }
            
            
            // Json.NET always writes resetToken and password, and writes recoveryCode only when it
            // is not null.
            requestMessage.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter()); 
            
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
            
            // Like the other operations, the reply is returned unchecked and unparsed.
            return new PutResponse
            {
                StatusCode = responseMessage.StatusCode,
                RawContent = responseMessage.Content,
                RawHeaders = responseMessage.Headers,
                ReasonPhrase = responseMessage.ReasonPhrase,
            };
        }
    }
}
