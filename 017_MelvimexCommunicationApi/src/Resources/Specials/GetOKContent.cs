/*
 * Holds the JSON body of a successful specials list request, read from the "specials" array into a
 * collection of EntitySpecialResponse items, with one static validator that Validate applies to
 * that collection.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Specials
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("specials")]
        public ICollection<EntitySpecialResponse> Specials { get; set; }
        
        public static ValidatorArray Specials_Validator = new ValidatorArray(
	                                                                                null,
	                                                                                null,
	                                                                                false,
	                                                                                true
	                                                                                );
        
        public bool Validate()
        {
            // Specials stays null when the JSON lacks the key, and the outcome then rests wholly
            // on Specials_Validator.
            return Specials_Validator.Validate(Specials);
        }
    }
}
