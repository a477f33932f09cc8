/*
 * Holds the body of a 200 reply to business_rules: a collection of EntityRule read from the JSON
 * property "items". Validate checks that collection with one static array validator.
 */
using Newtonsoft.Json.Converters;
namespace Melvimex.Communication.Api.Resources.BusinessRules
{
    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// This validator is static, so every GetOKContent instance shares the one object.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorArray Items_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(
            null,
            null,
            false,
            false
        );
        [Newtonsoft.Json.JsonProperty("items")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntityRule> Items { get; set; }
		
        /// <summary>
        /// Validate only checks the Items collection, not each EntityRule in it.
        /// </summary>
        public bool Validate()
        {
            return           Items_Validator.Validate(this.Items);
        }
    }
}
