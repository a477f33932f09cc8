/*
 * Parsed body returned after an API key update. It holds the enabled flag, id, issuer profile,
 * issue and last-use dates, name and permission strings, each with a static validator. The dates
 * stay strings and are not parsed into date types.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys.ApikeyByUuid
{
    public class PutOKContent : ResponseContent
    {
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);

        /// <summary>
        /// Enabled is a plain bool, so a missing enabled value deserializes as false.
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        public static ValidatorString Id_Validator = new ValidatorString(null, null, default, true);

        [JsonProperty("id")]
        public string Id { get; set; }

        public static ValidatorBase IssuedBy_Validator = new ValidatorBase(true);

        [JsonProperty("issuedBy")]
        public ProfileResponse IssuedBy { get; set; }

        public static ValidatorString IssuedDate_Validator = new ValidatorString(null, null, default, true);

        [JsonProperty("issuedDate")]
        public string IssuedDate { get; set; }

        public static ValidatorString LastUsedDate_Validator = new ValidatorString(null, null, default, false);

        /// <summary>
        /// With this JSON handling, an absent or null lastUsedDate leaves the property null.
        /// </summary>
        [JsonProperty("lastUsedDate", NullValueHandling = NullValueHandling.Ignore)]
        public string LastUsedDate { get; set; }

        public static ValidatorString Name_Validator = new ValidatorString(null, null, default, true);

        [JsonProperty("name")]
        public string Name { get; set; }

        public static ValidatorArray Permissions_Validator = new ValidatorArray(null, null, true, true);

        [JsonProperty("permissions")]
        public System.Collections.Generic.ICollection<string> Permissions { get; set; }

        public bool Validate()
        {
            // The checks are chained with &&, so they stop at the first validator that fails and
            // later fields are not examined.
            return Enabled_Validator.Validate(Enabled)
                && Id_Validator.Validate(Id)
                && IssuedBy_Validator.Validate(IssuedBy)
                && IssuedDate_Validator.Validate(IssuedDate)
                && Name_Validator.Validate(Name)
                && Permissions_Validator.Validate(Permissions);
        }
    }
}
