/*
 * Holds the body of a 200 reply to a trusted-domains add, carrying the resulting domain list.
 * PostResponse.Content builds it only for status 200.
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
    /// <summary>
    /// Strongly-typed HTTP-Response for the status-code 200.
    /// </summary>
    public class PostOKContent : ResponseContent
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
        /// Returns true for every instance without looking at DomainsList.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
        
        public static ValidatorArray DomainsList_Validator = new ValidatorArray(null, null, true, false);
    }
}
