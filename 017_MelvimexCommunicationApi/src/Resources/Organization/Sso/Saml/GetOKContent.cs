/*
 * Holds the body of a 200 reply to the SAML settings read. GetResponse.Content fills it through
 * Newtonsoft.Json. Validate checks only the Enabled flag, through the shared static validator.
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
    /// Strongly-typed HTTP-Response for the status-code 200.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        
        /// <summary>
        /// NullValueHandling.Ignore means a JSON null or a missing key leaves this property null.
        /// The same holds for IdpMetadataXml and MetadataUrl.
        /// </summary>
        [JsonProperty("authenticationContextExemption", NullValueHandling = NullValueHandling.Ignore)]
        public String AuthenticationContextExemption
        {
            get;
            set;
        }
        
        /// <summary>
        /// Enabled is a non-nullable Boolean with no null handling set, so a body without the key
        /// yields false rather than null.
        /// </summary>
        [JsonProperty("enabled")]
        public Boolean Enabled
        {
            get;
            set;
        }
        
        [JsonProperty("idpMetadataXml", NullValueHandling = NullValueHandling.Ignore)]
        public String IdpMetadataXml
        {
            get;
            set;
        }
        
        [JsonProperty("metadataUrl", NullValueHandling = NullValueHandling.Ignore)]
        public String MetadataUrl
        {
            get;
            set;
        }
        
        /// <summary>
        /// The result comes from Enabled_Validator applied to Enabled alone.
        /// </summary>
        public bool Validate()
        {
            return Enabled_Validator.Validate(this.Enabled);
        }
        
        /// <summary>
        /// These validators are public static fields that are not readonly. One instance is shared
        /// by every object of this class, and reassigning one affects all of them.
        /// </summary>
        public static ValidatorString AuthenticationContextExemption_Validator = new ValidatorString(null, null, null, false);
        
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
        
        public static ValidatorString IdpMetadataXml_Validator = new ValidatorString(null, null, null, false);
        
        public static ValidatorString MetadataUrl_Validator = new ValidatorString(null, null, null, false);
    }
}
