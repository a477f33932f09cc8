/*
 * Describes a user profile returned for delegation, in which account type and email are the only
 * members always written and the only ones checked. Validate runs the AccountType validator and
 * then the Email validator, whose constructor receives an address pattern. Every other field,
 * including the language code and the name fields, has a validator that Validate never calls. This
 * type has no extension-data dictionary, so it does not keep unknown JSON members.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// DelegationProfileResponse
    /// </summary>
    public  class DelegationProfileResponse {
        /// <summary>
        /// User profile id as UUID
        /// </summary>
        [JsonProperty("uuid", NullValueHandling = NullValueHandling.Ignore)]
        public string Uuid { get; set; } = null;

        public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Melvimex account type (free, guest or pro)
        /// </summary>
        [JsonProperty("accountType")]
        [JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public EAccountType AccountType { get; set; }

        /// <summary>
        /// AccountType is an enum value type, so it is never null. When the JSON lacks the member
        /// it holds the enum's zero value.
        /// </summary>
        public static ValidatorBase AccountType_Validator = new ValidatorBase(true);

        /// <summary>
        /// Primary email address of user
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; } = null;

        public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);

        /// <summary>
        /// Given name and surname
        /// </summary>
        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; } = null;

        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, false);

        /// <summary>
        /// User language
        /// </summary>
        [JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
        public string Language { get; set; } = null;

        /// <summary>
        /// The pattern accepts only two or three lowercase ASCII letters, so en or deu match but EN
        /// and en-US do not.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(null, null, "^[a-z]{2,3}$", false);

        /// <summary>
        /// Nickname (used for autocompletion and generic greetings)
        /// </summary>
        [JsonProperty("nickName", NullValueHandling = NullValueHandling.Ignore)]
        public string NickName { get; set; } = null;

        public static ValidatorString NickName_Validator = new ValidatorString(255, 1, null, false);

        /// <summary>
        /// Organization logo
        /// </summary>
        [JsonProperty("organizationLogo", NullValueHandling = NullValueHandling.Ignore)]
        public string OrganizationLogo { get; set; } = null;

        public static ValidatorString OrganizationLogo_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Organization name
        /// </summary>
        [JsonProperty("organizationName", NullValueHandling = NullValueHandling.Ignore)]
        public string OrganizationName { get; set; } = null;

        public static ValidatorString OrganizationName_Validator = new ValidatorString(255, 1, null, false);

        /// <summary>
        /// Phone number
        /// </summary>
        [JsonProperty("phoneNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber { get; set; } = null;

        public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, null, null, false);

        /// <summary>
        /// URL to user avatar
        /// </summary>
        [JsonProperty("picture", NullValueHandling = NullValueHandling.Ignore)]
        public string Picture { get; set; } = null;

        public static ValidatorString Picture_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Time stamp when user was registered
        /// </summary>
        [JsonProperty("registered", NullValueHandling = NullValueHandling.Ignore)]
        public string Registered { get; set; } = null;

        public static ValidatorString Registered_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Aliases that are found in signup
        /// </summary>
        [JsonProperty("aliases", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> Aliases { get; set; } = null;

        /// <summary>
        /// Aliases is omitted from output when null, but an empty list is still written as an empty
        /// array.
        /// </summary>
        public static ValidatorArray Aliases_Validator = new ValidatorArray(null, null, false, false);


        /// <summary>
        /// Validate short-circuits: if AccountType fails, Email is not checked. The result does not
        /// reflect Language, FullName or any other field.
        /// </summary>
        public bool Validate() {
            
            return AccountType_Validator.Validate(AccountType) && Email_Validator.Validate(Email);
            
        }
    }

}
