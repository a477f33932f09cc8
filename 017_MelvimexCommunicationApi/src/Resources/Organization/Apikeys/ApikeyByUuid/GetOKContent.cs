/*
 * Typed body of a 200 reply for a single API key, filled by Json.NET from the JsonProperty names
 * when GetResponse reads the content. It has one static validator per property and a Validate
 * method that combines them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys.ApikeyByUuid
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("enabled")]
		public bool Enabled { get; set; }

        [JsonProperty("id")]
		public string Id { get; set; }

        [JsonProperty("issuedBy")]
		public Communication.Api.Models.ProfileResponse IssuedBy { get; set; }

        [JsonProperty("issuedDate")]
		public string IssuedDate { get; set; }

        /// <summary>
        /// Left out of serialized JSON when null. It is the only property here whose validator is
        /// built with true as its last argument.
        /// </summary>
        [JsonProperty("lastUsedDate", NullValueHandling = NullValueHandling.Ignore)]
		public string LastUsedDate { get; set; }

        [JsonProperty("name")]
		public string Name { get; set; }

        [JsonProperty("permissions")]
		public ICollection<string> Permissions { get; set; }
public static ValidatorBase Enabled_Validator = new ValidatorBase(false);
public static ValidatorString Id_Validator = new ValidatorString(null, null, null, false);
public static ValidatorBase IssuedBy_Validator = new ValidatorBase(false);
public static ValidatorString IssuedDate_Validator = new ValidatorString(null, null, null, false);
public static ValidatorString LastUsedDate_Validator = new ValidatorString(null, null, null, true);
public static ValidatorString Name_Validator = new ValidatorString(null, null, null, false);
public static ValidatorArray Permissions_Validator = new ValidatorArray(null, null, false, false);
    /// <summary>
    /// Runs every validator except LastUsedDate's, which are the ones built with false as their
    /// last argument. They are joined by &amp;&amp;, so evaluation stops at the first that fails; a
    /// failing Id means IssuedBy is never checked.
    /// </summary>
    public bool Validate()
    {
        return Enabled_Validator.Validate(Enabled) && Id_Validator.Validate(Id) && IssuedBy_Validator.Validate(IssuedBy) && IssuedDate_Validator.Validate(IssuedDate) && Name_Validator.Validate(Name) && Permissions_Validator.Validate(Permissions);
    }
    }
}
