/*
 * Holds the body of a 200 reply to enabling or disabling one verification method: the resulting
 * Enabled flag and the method Type.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationMethods.VerificationByMethod
{
    /// <summary>
    /// Strongly-typed HTTP-Response for the status-code 200.
    /// </summary>
    public class PutOKContent : ResponseContent
    {
        
        /// <summary>
        /// Whether the verification method is enabled or not
        /// </summary>
        [JsonProperty("enabled")]
        public Boolean Enabled
        {
            get;
            set;
        }
        
        /// <summary>
        /// The method of verification
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EVerificationMethodType Type
        {
            // Type is read through TolerantStringEnumConverter rather than the default enum
            // handling. As a non-nullable enum, it keeps its default value when the key is
            // missing.
            get;
            set;
        }
        
        /// <summary>
        /// Both validators must pass. Because &amp;&amp; short-circuits, Type is not checked when
        /// Enabled fails.
        /// </summary>
        public bool Validate()
        {
            return Enabled_Validator.Validate(this.Enabled)
             && Type_Validator.Validate(this.Type);
        }
        
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
        
        public static ValidatorBase Type_Validator = new ValidatorBase(true);
    }
}
