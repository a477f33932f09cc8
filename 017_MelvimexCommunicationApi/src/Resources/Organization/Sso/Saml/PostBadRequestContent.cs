/*
 * Holds the body of a 400 reply to the SAML settings write, carrying the reason text.
 * PostResponse.Content creates it only for status 400.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.Sso.Saml
{
    /// <summary>
    /// Strongly-typed HTTP-Response for the status-code 400.
    /// </summary>
    public class PostBadRequestContent : ResponseContent
    {
        
        [JsonProperty("reason")]
        public String Reason
        {
            get;
            set;
        }
        
        /// <summary>
        /// The result comes from Reason_Validator applied to Reason.
        /// </summary>
        public bool Validate()
        {
            return Reason_Validator.Validate(this.Reason);
        }
        
        public static ValidatorString Reason_Validator = new ValidatorString(null, null, null, true);
    }
}
