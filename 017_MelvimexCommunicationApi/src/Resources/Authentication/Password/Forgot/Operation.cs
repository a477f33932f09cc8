namespace Melvimex.Communication.Api.Resources.Authentication.Password.Forgot
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Http;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Web;
    using Melvimex.Communication;
    using Melvimex.Communication.Api.Base;
    
    public class PostRequestParameter
    {
        /// <summary>
        /// Email address
        /// </summary>
        public string EmailAddress { get; set; }
        
    /// <summary>
    /// Create form url encoded request body
    /// </summary>
    public FormUrlEncodedContent CreateFormUrlEncoded()
    {
        // GetAsString converts the value before it is put in the form.
        var dictionary = new  Dictionary<string,  string>
        {
            { "email_address", ApiClient.GetAsString(EmailAddress)},
        };
        // Entries with a blank value are dropped, so a null or whitespace email produces an empty
        // form body rather than "email_address=".
        return new FormUrlEncodedContent((dictionary.Where(s => !string.IsNullOrWhiteSpace(s.Value)).ToDictionary(s => s.Key, s => s.Value)));
    }
    }
    
    public class PutRequestParameter
    {
        /// <summary>
        /// New password token
        /// </summary>
        [JsonProperty("resetToken")]
        public string ResetToken { get; set; }
        
        /// <summary>
        /// Accepts either a three-part token starting with "eyJ" or a "Z" form made of three
        /// dot-separated numbers followed by a base64-like tail.
        /// </summary>
        public static ValidatorString ResetToken_Validator = new ValidatorString(
            null,
            null,
            @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$",
            true
            );
    
        /// <summary>
        /// Account recovery password
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }
        
        /// <summary>
        /// 72 characters is the upper limit for every password field in this API.
        /// </summary>
        public static ValidatorString Password_Validator = new ValidatorString(72, 1, null, true);
    
        /// <summary>
        /// Recovery code to be accepted before recovering the password
        /// </summary>
        [JsonProperty("recoveryCode", NullValueHandling = NullValueHandling.Ignore)]
        public string RecoveryCode { get; set; }
        
        public static ValidatorString RecoveryCode_Validator = new ValidatorString(null, null, null, false);
    
        /// <summary>
        /// Validate the content against the validator JSON schema, returns true when content is validated
        /// </summary>
        public bool Validate()
        {
            return ResetToken_Validator.Validate(this.ResetToken)
                && Password_Validator.Validate(this.Password);
        }
    }
}
