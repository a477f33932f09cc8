/*
 * Typed body read when a domain-ownership POST returns 400 Bad Request. The JSON "error" string is
 * mapped onto an EInvalidDomainError value by the tolerant enum converter, and Validate checks
 * that value.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.DomainOwnership
{
    public class PostBadRequestContent: ResponseContent
    {
        /// <summary>
        /// Gets or Sets Error
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "error")]
        [Newtonsoft.Json.JsonConverter(typeof(TolerantStringEnumConverter))]
        public EInvalidDomainError Error { get; set; }

        public static ValidatorBase Error_Validator = new ValidatorBase(true);
    
    
        public bool Validate()
        {    
            // The result depends only on Error, this class's single property.
            return  Error_Validator.Validate(Error);
        }
    }
}
