/*
 * Holds the body of a 200 reply for one business rule: identifiers, display text, three flags, a
 * category and a violation level, each read from a camelCase JSON property. Every property has its
 * own static validator, shared by all instances. Validate combines them in declaration order with
 * &&, so the first failing check skips the rest. Category and ViolationLevel are read from JSON
 * through TolerantStringEnumConverter.
 */
using Newtonsoft.Json.Converters;
namespace Melvimex.Communication.Api.Resources.BusinessRules.Organization.RuleById
{
    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// The bool properties are not nullable, so a reply that leaves out allowEnabled gives
        /// false, and the validator cannot tell a missing flag from a false one.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase AllowEnabled_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
            true
        );
        [Newtonsoft.Json.JsonProperty("allowEnabled")]
        public bool AllowEnabled { get; set; }
		
        /// <summary>
        /// The last constructor argument is true here, as for every validator in this type.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString BusinessRuleId_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            true
        );
        [Newtonsoft.Json.JsonProperty("businessRuleId")]
        public string BusinessRuleId { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorBase Blocking_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
            true
        );
        [Newtonsoft.Json.JsonProperty("blocking")]
        public bool Blocking { get; set; }
		
        /// <summary>
        /// The enum property is a value type, so a missing category leaves it at the enum's default
        /// value.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase Category_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
			true
        );
        /// <summary>
        /// The category value is converted by TolerantStringEnumConverter rather than read as a
        /// plain number.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("category")]
        [Newtonsoft.Json.JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EBusinessRulesCategoryType Category { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorString Description_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            true
        );
        [Newtonsoft.Json.JsonProperty("description")]
        public string Description { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorString DisplayName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            true
        );
        [Newtonsoft.Json.JsonProperty("displayName")]
        public string DisplayName { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorBase Enabled_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
            true
        );
        [Newtonsoft.Json.JsonProperty("enabled")]
        public bool Enabled { get; set; }
		
        /// <summary>
        /// The validator is static like the others, so one instance is shared by every GetOKContent
        /// object.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            true
        );
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorBase ViolationLevel_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
			true
        );
        /// <summary>
        /// Uses the same converter as Category, so both enums are read the same way.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("violationLevel")]
        [Newtonsoft.Json.JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EViolationLevel ViolationLevel { get; set; }
		
        /// <summary>
        /// Short-circuit evaluation stops at the first false result, so later validators run only
        /// when every earlier property has passed.
        /// </summary>
        public bool Validate()
        {
            return           AllowEnabled_Validator.Validate(this.AllowEnabled) &&  
            BusinessRuleId_Validator.Validate(this.BusinessRuleId) &&  
            Blocking_Validator.Validate(this.Blocking) &&  
            Category_Validator.Validate(this.Category) &&  
            Description_Validator.Validate(this.Description) &&  
            DisplayName_Validator.Validate(this.DisplayName) &&  
            Enabled_Validator.Validate(this.Enabled) &&  
            Id_Validator.Validate(this.Id) &&  
            ViolationLevel_Validator.Validate(this.ViolationLevel);
        }
    }
}
