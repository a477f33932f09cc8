/*
 * Sends a password as JSON to the relative path authentication/password/test and reads back a
 * strength estimate. TestResourceType.Post adds no Authorization header, reports a failing
 * PostRequestParameter through OnValidationError when a handler is set, sends the request and
 * wraps the raw reply in a PostResponse. On the first read of Content, PostResponse parses the
 * body into PostOKContent for 200 or PostConflictContent for 409. PostOKContent.Validate checks
 * five of its fields.
 */
namespace Melvimex.Communication.Api.Resources.Authentication.Password.Test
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
    public class PostOKContent : ResponseContent
    {
        /// <summary>
        /// Time estimate (in seconds) to crack this password
        /// </summary>
        [JsonProperty("crackTime")]
        public double CrackTime { get; set; }
        
        /// <summary>
        /// CrackTime is a non-nullable double, so a missing crackTime deserializes to 0 and still
        /// reaches this validator.
        /// </summary>
        public static ValidatorNumber CrackTime_Validator = new ValidatorNumber(null, null, false, null, true, false);
    
        /// <summary>
        /// Display time estimate
        /// </summary>
        [JsonProperty("crackTimeToDisplay")]
        public string CrackTimeToDisplay { get; set; }
        
        public static ValidatorString CrackTimeToDisplay_Validator = new ValidatorString(null, null, null, true);
    
        /// <summary>
        /// Entropy score
        /// </summary>
        [JsonProperty("entropy")]
        public double Entropy { get; set; }
        
        public static ValidatorNumber Entropy_Validator = new ValidatorNumber(null, null, false, null, true, false);
    
        /// <summary>
        /// Compliant minimal score
        /// </summary>
        [JsonProperty("minimumScore")]
        public long MinimumScore { get; set; }
        
        /// <summary>
        /// Built with 0L and 4L, like Score_Validator; zxcvbn scores run from 0 to 4.
        /// </summary>
        public static ValidatorNumber MinimumScore_Validator = new ValidatorNumber(0L, 4L, false, null, true, false);
    
        /// <summary>
        /// Zxcvbn score
        /// </summary>
        [JsonProperty("score")]
        public long Score { get; set; }
        
        public static ValidatorNumber Score_Validator = new ValidatorNumber(0L, 4L, false, null, true, false);
    
        /// <summary>
        /// Password suggestions
        /// </summary>
        [JsonProperty("suggestions", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> Suggestions { get; set; }
        
        /// <summary>
        /// Nullable and skipped when null in the JSON, so Suggestions stays null when the server
        /// sends none; Validate does not call this validator.
        /// </summary>
        public static ValidatorArray Suggestions_Validator = new ValidatorArray(null, null, false, false);
    
        /// <summary>
        /// Password warning
        /// </summary>
        [JsonProperty("warning", NullValueHandling = NullValueHandling.Ignore)]
        public string Warning { get; set; }
        
        public static ValidatorString Warning_Validator = new ValidatorString(null, null, null, false);
    
        /// <summary>
        /// Validate the content against the validator JSON schema, returns true when content is validated
        /// </summary>
        public bool Validate()
        {
            // All five checks must pass, and evaluation stops at the first failure. The numeric
            // fields are non-nullable, so absent values arrive as 0 and are validated as 0.
            return CrackTime_Validator.Validate(this.CrackTime)
                && CrackTimeToDisplay_Validator.Validate(this.CrackTimeToDisplay)
                && Entropy_Validator.Validate(this.Entropy)
                && MinimumScore_Validator.Validate(this.MinimumScore)
                && Score_Validator.Validate(this.Score);
        }
    }
    
    
    /// <summary>
    /// Returns the crack time and other information about a password<br />This endpoint is freely accessible
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// Password to crack
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }
        
        /// <summary>
        /// Built with the same arguments as the password validators of the change and forgot
        /// requests.
        /// </summary>
        public static ValidatorString Password_Validator = new ValidatorString(72, 1, null, true);
    
        /// <summary>
        /// Validate the content against the validator JSON schema, returns true when content is validated
        /// </summary>
        public bool Validate()
        {
            // Only Password is checked, and only when TestResourceType.Post has an
            // OnValidationError handler to call.
            return Password_Validator.Validate(this.Password);
        }
    }
    
    
    /// <summary>
    /// <para>Response data for the POST operation</para>
    /// <para>Possible HTTP status codes:</para>
    /// <para>200: OK</para>
    /// <para>409: </para>
    /// </summary>
    public class PostResponse : Response
    {
        /// <summary>
        /// Caches whichever typed body was parsed first.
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
                
                // 200 parses as PostOKContent and 409 as PostConflictContent; any other status
                // leaves Content null and runs this switch again on each read.
                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks until the JSON is read and deserialized.
                        _typedContent = this.RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    case HttpStatusCode.Conflict:
                        _typedContent = this.RawContent.ReadAsAsync<PostConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
            
                return _typedContent;
            }
        }
        
        public virtual PostOKContent ContentOK
        {
            get { return this.Content as PostOKContent; }
        }
        
        /// <summary>
        /// Null unless the status was 409, because the cast fails for PostOKContent and for a null
        /// Content.
        /// </summary>
        public virtual PostConflictContent ContentConflict
        {
            get { return this.Content as PostConflictContent; }
        }
    }
    
    public class TestResourceType
    {
        private readonly ApiClient proxy;
        
        internal TestResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        
        /// <summary>
        /// Relative, so the ApiClient's HttpClient needs a BaseAddress.
        /// </summary>
        public string Url
        {
            get
            {
                return "authentication/password/test";
            }
        }
        
        
        /// <summary>
        /// Post Operation
        /// </summary>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = this.Url;
    
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), path);
    
            // No Authorization header is added, unlike the change endpoint; supplied headers go
            // straight onto the request.
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }
            }
            
            // Validation runs only when a handler is set and never prevents sending.
            if (this.proxy.OnValidationError != null && !contentBody.Validate())
            {
                        this.proxy.OnValidationError(contentBody);
            }
            
            
            // Json.NET writes the body as {"password": ...}, following the JsonProperty name.
            requestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter()); 
            
            // An explicitly passed cancellation token wins; the factory is given the full request,
            // body included.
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
            
            // Any status, including 409, is returned rather than thrown; read ContentOK or
            // ContentConflict to get the parsed body.
            return new PostResponse
            {
                StatusCode = responseMessage.StatusCode,
                RawContent = responseMessage.Content,
                RawHeaders = responseMessage.Headers,
                ReasonPhrase = responseMessage.ReasonPhrase,
            };
        }
    }
}
