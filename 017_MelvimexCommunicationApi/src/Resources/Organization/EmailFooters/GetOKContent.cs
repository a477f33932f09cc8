/*
 * Typed body for a 200 reply to the email-footers GET. The JSON "footers" array is deserialized
 * into footer entities, and Validate checks the collection with one validator shared by every
 * instance.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.Organization.EmailFooters
{
    public class GetOKContent: ResponseContent
    {
        /// <summary>
        /// Gets or Sets Footers
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "footers")]
        public ICollection<EntityFooter> Footers { get; set; }
       
        public static ValidatorArray Footers_Validator = new ValidatorArray(null, null, false, true);
    
    
        public bool Validate()
        {    
            // The outcome rests only on Footers, this class's single property.
            return  Footers_Validator.Validate(Footers);
        }
    }
}
