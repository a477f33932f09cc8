/*
 * Holds the body of a 200 reply to business_rules/organization: EntityRule items read from the
 * JSON property "items". Validate checks that collection with one static array validator.
 */
using Newtonsoft.Json.Converters;
namespace Melvimex.Communication.Api.Resources.BusinessRules.Organization
{
    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// This validator is static, so every instance shares it, and it is separate from the
        /// validator of the same name one namespace up.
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
        /// Only the collection itself is checked, not the EntityRule objects it holds.
        /// </summary>
        public bool Validate()
        {
            return           Items_Validator.Validate(this.Items);
        }
    }
}
