/*
 * Describes an organizational unit: its account count, id, default flag, name and current
 * branding, plus an optional logo, business contact and SCIM identifier. Validate checks the five
 * non-optional values.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityOrganizationalUnit
    {
        [JsonProperty("accounts")]
        public long Accounts {get; set;}

        [JsonProperty("id")]
        public string Id {get; set;}

        [JsonProperty("isDefault")]
        public bool IsDefault {get; set;}

        /// <summary>
        /// Logo, PrimaryBusinessContact and ScimIdentifier are left out of the JSON on write when
        /// null, and each has a validator ending in false.
        /// </summary>
        [JsonProperty("logo", NullValueHandling = NullValueHandling.Ignore)]
        public string Logo {get; set;}

        [JsonProperty("name")]
        public string Name {get; set;}

        [JsonProperty("primaryBusinessContact", NullValueHandling = NullValueHandling.Ignore)]
        public EntityPrimaryBusinessContact PrimaryBusinessContact {get; set;}

        [JsonProperty("currentBranding")]
        public string CurrentBranding {get; set;}

        [JsonProperty("scimIdentifier", NullValueHandling = NullValueHandling.Ignore)]
        public string ScimIdentifier {get; set;}

        /// <summary>
        /// Differs from the other number validators in this document only in its fourth argument,
        /// 0.
        /// </summary>
        public static ValidatorNumber Accounts_Validator = new ValidatorNumber(null, null, false, 0, false, true);

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorBase IsDefault_Validator = new ValidatorBase(true);

        public static ValidatorString Logo_Validator = new ValidatorString(null, null, null, false);

        public static ValidatorString Name_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorBase PrimaryBusinessContact_Validator = new ValidatorBase(false);

        public static ValidatorString CurrentBranding_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString ScimIdentifier_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Runs the five validators ending in true with &amp;&amp;, so one failure, for example on
        /// Id, skips IsDefault, Name and CurrentBranding.
        /// </summary>
        public bool Validate()
        {
            return Accounts_Validator.Validate(Accounts)
                && Id_Validator.Validate(Id)
                && IsDefault_Validator.Validate(IsDefault)
                && Name_Validator.Validate(Name)
                && CurrentBranding_Validator.Validate(CurrentBranding);
        }
    }
}
