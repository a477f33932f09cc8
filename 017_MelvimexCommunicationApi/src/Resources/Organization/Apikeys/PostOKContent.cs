/*
 * Typed body of a 200 reply to key creation, parsed by Json.NET from the JsonProperty names.
 * Unlike the single-key GET body, it carries a key string. Validate chains the static validators
 * with &&.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys
{
    public class PostOKContent : ResponseContent
    {
        [JsonProperty("enabled")]
		public bool Enabled { get; set; }

        [JsonProperty("id")]
		public string Id { get; set; }

        [JsonProperty("issuedBy")]
		public Communication.Api.Models.ProfileResponse IssuedBy { get; set; }

        /// <summary>
        /// Omitted from JSON when null. It is the only property whose validator is built with true
        /// as its last argument.
        /// </summary>
        [JsonProperty("issuedDate", NullValueHandling = NullValueHandling.Ignore)]
		public string IssuedDate { get; set; }

        [JsonProperty("key")]
		public string Key { get; set; }

        [JsonProperty("name")]
		public string Name { get; set; }

        [JsonProperty("permissions")]
		public ICollection<string> Permissions { get; set; }
public static ValidatorBase Enabled_Validator = new ValidatorBase(false);
public static ValidatorString Id_Validator = new ValidatorString(null, null, null, false);
public static ValidatorBase IssuedBy_Validator = new ValidatorBase(false);
public static ValidatorString IssuedDate_Validator = new ValidatorString(null, null, null, true);
/// <summary>
/// The third argument is a regular expression with two ^...$ alternatives joined by |, so the whole
/// value must match one of them.
/// </summary>
public static ValidatorString Key_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", false);
public static ValidatorString Name_Validator = new ValidatorString(null, null, null, false);
public static ValidatorArray Permissions_Validator = new ValidatorArray(null, null, false, false);
    /// <summary>
    /// Checks every property except IssuedDate, in declaration order, and stops at the first
    /// failure.
    /// </summary>
    public bool Validate()
    {
        return Enabled_Validator.Validate(Enabled) && Id_Validator.Validate(Id) && IssuedBy_Validator.Validate(IssuedBy) && Key_Validator.Validate(Key) && Name_Validator.Validate(Name) && Permissions_Validator.Validate(Permissions);
    }
    }
}
