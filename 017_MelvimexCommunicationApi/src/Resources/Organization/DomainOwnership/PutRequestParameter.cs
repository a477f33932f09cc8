/*
 * Request body for the domain-ownership PUT, carrying one token string. Validate checks the
 * token's shape against a two-branch pattern before it is sent.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.DomainOwnership
{
    public class PutRequestParameter
    {
        /// <summary>
        /// Gets or Sets Token
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "token")]
        public string Token { get; set; }


        /// <summary>
        /// A token passes either as three dot-separated segments after the fixed prefix, or as "Z"
        /// plus three dot-separated digit runs and a final segment, such as "Z1.2.3.abc".
        /// </summary>
        public static ValidatorString Token_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);
    
    
        public bool Validate()
        {    
            return  Token_Validator.Validate(Token);
        }
    }
}
