/*
 * Maps one address book member to and from JSON: an email, a uuid, an owner flag and a nested
 * ContactProfile, checked through static validators.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>A member of an address book.</summary>
    public class AddressBookMember 
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore drops the "uuid" key from serialized output while Uuid is null;
        /// the other properties are written even when null.
        /// </summary>
        [JsonProperty("uuid", NullValueHandling = NullValueHandling.Ignore)]
        public string Uuid { get; set; }

        [JsonProperty("isOwner")]
        public bool IsOwner { get; set; }

        [JsonProperty("profile")]
        public ContactProfile Profile { get; set; }

        #region Validators
        public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$", true);

        public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, false);

        public static ValidatorBase IsOwner_Validator = new ValidatorBase(true);

        public static ValidatorBase Profile_Validator = new ValidatorBase(true);
        public bool Validate()
        {
            return Email_Validator.Validate(Email) && IsOwner_Validator.Validate(IsOwner) && Profile_Validator.Validate(Profile);
        }
        #endregion
    }
}
#pragma warning restore 1591
