/*
 * JSON body model for the SAML settings write. Enabled is always written, while a null
 * IdpMetadataXml or MetadataUrl is left out of the payload because of NullValueHandling.Ignore.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.Sso.Saml
{
    public class PostRequestParameter
    {
        
        /// <summary>
        /// Mark if SAML should be enabled.
        /// </summary>
        [JsonProperty("enabled")]
        public Boolean Enabled
        {
            // No NullValueHandling is set and the type is a non-nullable Boolean, so an Enabled
            // that was never set is serialized as false.
            get;
            set;
        }
        
        /// <summary>
        /// The content of the IDP metadata XML.
        /// </summary>
        [JsonProperty("idpMetadataXml", NullValueHandling = NullValueHandling.Ignore)]
        public String IdpMetadataXml
        {
            get;
            set;
        }
        
        /// <summary>
        /// The URLs that contains the IDP metadata.
        /// </summary>
        [JsonProperty("metadataUrl", NullValueHandling = NullValueHandling.Ignore)]
        public String MetadataUrl
        {
            get;
            set;
        }
        
        /// <summary>
        /// Returns Enabled_Validator's verdict on Enabled. The two string fields do not affect the
        /// result.
        /// </summary>
        public bool Validate()
        {
            return Enabled_Validator.Validate(this.Enabled);
        }
        
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
        
        public static ValidatorString IdpMetadataXml_Validator = new ValidatorString(null, null, null, false);
        
        /// <summary>
        /// MetadataUrl_Validator is built with 2000 as its first argument, where
        /// IdpMetadataXml_Validator passes null.
        /// </summary>
        public static ValidatorString MetadataUrl_Validator = new ValidatorString(2000, null, null, false);
    }
}
