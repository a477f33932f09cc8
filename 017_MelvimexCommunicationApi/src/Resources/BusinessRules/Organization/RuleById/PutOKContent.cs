/*
 * Holds the typed body of a 200 OK reply to a business rule PUT: the rule's flags, ids, texts,
 * category and violation level, mapped from camelCase JSON keys. Validate runs one validator per
 * property, each built with true as its last argument, and reports whether all of them passed.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.BusinessRules.Organization.RuleById
{
    public class PutOKContent : ResponseContent
    {
        #region class PutOKContent

        /// <summary>
        /// The bool properties are not nullable, so a key missing from the JSON leaves false.
        /// </summary>
        [JsonProperty("allowEnabled")]
        public bool AllowEnabled { get; set; }

        [JsonProperty("businessRuleId")]
        public string BusinessRuleId { get; set; }

        [JsonProperty("blocking")]
        public bool Blocking { get; set; }

        /// <summary>
        /// Category and ViolationLevel are read through TolerantStringEnumConverter instead of
        /// Json.NET's default enum handling; a missing key leaves the enum's zero value.
        /// </summary>
        [JsonProperty("category"), JsonConverter(typeof(TolerantStringEnumConverter))]
        public EBusinessRulesCategoryType Category { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("violationLevel"), JsonConverter(typeof(TolerantStringEnumConverter))]
        public EViolationLevel ViolationLevel { get; set; }

        #endregion // class PutOKContent


        #region Validation



        /// <summary>
        /// Bool and enum properties use ValidatorBase; string properties use ValidatorString with
        /// the first three arguments null.
        /// </summary>
        public static ValidatorBase AllowEnabled_Validator = new ValidatorBase(true);
        public static ValidatorString BusinessRuleId_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase Blocking_Validator = new ValidatorBase(true);
        public static ValidatorBase Category_Validator = new ValidatorBase(true);
        public static ValidatorString Description_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString DisplayName_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase ViolationLevel_Validator = new ValidatorBase(true);

        public bool Validate()
        {
            // The checks run in declaration order and stop at the first failure; the trailing true
            // leaves the result unchanged.
            return
            AllowEnabled_Validator.Validate(AllowEnabled) &&
            BusinessRuleId_Validator.Validate(BusinessRuleId) &&
            Blocking_Validator.Validate(Blocking) &&
            Category_Validator.Validate(Category) &&
            Description_Validator.Validate(Description) &&
            DisplayName_Validator.Validate(DisplayName) &&
            Enabled_Validator.Validate(Enabled) &&
            Id_Validator.Validate(Id) &&
            ViolationLevel_Validator.Validate(ViolationLevel) &&
            true;
        }


        #endregion
    }
}
