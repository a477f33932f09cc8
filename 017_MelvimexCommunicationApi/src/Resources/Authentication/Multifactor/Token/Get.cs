namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Http;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Threading.Tasks;
    using Melvimex.Communication;
    using Melvimex.Communication.Api.Base;
    
    /// <summary>
    /// 200 OK
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Final JWT token to be used for authentication. The JWT token is returned wrapped in the Zlite format.
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
        
        /// <summary>
        /// The token must match either the three-part form starting with "eyJ" or the "Z"-prefixed
        /// wrapped form; any other value fails validation.
        /// </summary>
        public static ValidatorString Token_Validator = new ValidatorString(
            null,
            null,
            @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$",
            true
            );
    
        /// <summary>
        /// Validate the content against the validator JSON schema, returns true when content is validated
        /// </summary>
        public bool Validate()
        {
            return Token_Validator.Validate(this.Token);
        }
    }
    
    /// <summary>
    /// <para>Response data for the GET operation</para>
    /// <para>Possible HTTP status codes:</para>
    /// </summary>
    public class GetResponse : Response
    {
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
                
                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK:
                        // The response lists no status codes, but only a 200 is decoded here; on
                        // any other status ContentOK is null.
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
            
                return _typedContent;
            }
        }
        
        public virtual GetOKContent ContentOK
        {
            get { return this.Content as GetOKContent; }
        }
    }
}
