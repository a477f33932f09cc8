namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Http;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;
    using System.ComponentModel.DataAnnotations;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using Melvimex.Communication;
    using Melvimex.Communication.Api.Base;
    
    /// <summary>
    /// 200 OK
    /// </summary>
    public class PostOKContent : ResponseContent
    {
        /// <summary>
        /// Final JWT token to be used for authentication. The JWT token is returned wrapped in the Zlite format.
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
        
        /// <summary>
        /// Same two accepted token shapes as the GET response. A valid token can be either form, so
        /// callers should not assume it is a plain JWT.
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
    
    public class PostRequestParameter
    {
        /// <summary>
        /// Account password.
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }
        
        /// <summary>
        /// The password must be 1 to 72 characters, the same bounds as the other password fields.
        /// </summary>
        public static ValidatorString Password_Validator = new ValidatorString(72, 1, null, true);
    
        /// <summary>
        /// Validate the content against the validator JSON schema, returns true when content is validated
        /// </summary>
        public bool Validate()
        {
            return Password_Validator.Validate(this.Password);
        }
    }
}
