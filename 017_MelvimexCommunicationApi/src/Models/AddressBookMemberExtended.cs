/*
 * Carries the same member data as AddressBookMember plus a status enum read from the "status"
 * value. Validate checks the email, owner flag, status and profile in that order and stops at the
 * first failure.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>Extended version of the address book member with status information.</summary>
    public class AddressBookMemberExtended 
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("uuid", NullValueHandling = NullValueHandling.Ignore)]
        public string Uuid { get; set; }

        [JsonProperty("isOwner")]
        public bool IsOwner { get; set; }

        /// <summary>
        /// Status is a value type and cannot be null; TolerantStringEnumConverter, not Newtonsoft's
        /// default enum handling, turns the JSON "status" value into it.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EAddressBookMemberStatus Status { get; set; }

        [JsonProperty("profile")]
        public ContactProfile Profile { get; set; }

        #region Validators
        /// <summary>
        /// The same pattern and 255 argument appear in other models, so a change to the accepted
        /// email format has to be repeated in each of them.
        /// </summary>
        public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$", true);

        public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, false);

        public static ValidatorBase IsOwner_Validator = new ValidatorBase(true);

        public static ValidatorBase Status_Validator = new ValidatorBase(true);

        public static ValidatorBase Profile_Validator = new ValidatorBase(true);
        public bool Validate()
        {
            return Email_Validator.Validate(Email) && IsOwner_Validator.Validate(IsOwner) && Status_Validator.Validate(Status) && Profile_Validator.Validate(Profile);
        }
        #endregion
    }
}
#pragma warning restore 1591
