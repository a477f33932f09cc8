/*
 * Typed body for a successful domain-ownership GET: the JSON "items" array is deserialized into a
 * collection of claimed-domain entities, and Validate checks that collection with one validator
 * shared by every instance.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.Organization.DomainOwnership
{
    public class GetOKContent: ResponseContent
    {
        /// <summary>
        /// Gets or Sets Items
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "items")]
        public ICollection<EntityClaimedDomain> Items { get; set; }
       
        /// <summary>
        /// Static, so one configured instance is shared by every GetOKContent object.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);
    
    
        public bool Validate()
        {    
            // The result depends only on the Items collection, since this class has no other
            // property.
            return  Items_Validator.Validate(Items);
        }
    }
}
