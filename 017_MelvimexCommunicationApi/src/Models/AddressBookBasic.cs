/*
 * Maps the JSON object for an address book to five properties and checks them with one static
 * validator per property. Newtonsoft.Json fills the properties by the names in the JsonProperty
 * attributes, and Validate then runs the validators in declaration order.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>Address book basic data</summary>
    public class AddressBookBasic 
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        /// <summary>
        /// A long, so a JSON document without "memberCount" leaves it at 0 rather than null.
        /// </summary>
        [JsonProperty("memberCount")]
        public long MemberCount { get; set; }

        #region Validators
        public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString Name_Validator = new ValidatorString(255, null, null, true);

        public static ValidatorString Description_Validator = new ValidatorString(255, null, null, true);

        public static ValidatorString Color_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorNumber MemberCount_Validator = new ValidatorNumber(null, null, false, null, false, true);
        public bool Validate()
        {
            // The && chain stops at the first failing validator, so once one property fails the
            // later ones are not checked.
            return Uuid_Validator.Validate(Uuid) && Name_Validator.Validate(Name) && Description_Validator.Validate(Description) && Color_Validator.Validate(Color) && MemberCount_Validator.Validate(MemberCount);
        }
        #endregion
    }
}
#pragma warning restore 1591
