/*
 * JSON body model for adding trusted domains. TrustedDomainsResourceType.Post serializes it and
 * omits domainsList when the collection is null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.TrustedDomains
{
    public class PostRequestParameter
    {
        
        /// <summary>
        /// List of trusted domains
        /// </summary>
        [JsonProperty("domainsList", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<String> DomainsList
        {
            get;
            set;
        }
        
        /// <summary>
        /// Always true, so in Post the client's OnValidationError handler is never called for this
        /// type.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
        
        public static ValidatorArray DomainsList_Validator = new ValidatorArray(null, null, true, false);
    }
}
