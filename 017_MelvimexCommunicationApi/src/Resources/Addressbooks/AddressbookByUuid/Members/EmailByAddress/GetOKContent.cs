/*
 * Deserialized record of one address book member, with email, optional uuid, owner flag and
 * contact profile, plus a Validate method that chains three of the static validators.
 */
using System.Net.Http;

using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Members.EmailByAddress
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore omits a null uuid on serialization and leaves the property as
        /// it is when the JSON value is null.
        /// </summary>
        [JsonProperty("uuid", NullValueHandling = NullValueHandling.Ignore)]
        public string Uuid { get; set; }

        [JsonProperty("isOwner")]
        public bool IsOwner { get; set; }

        [JsonProperty("profile")]
        public ContactProfile Profile { get; set; }

        public bool Validate()
        {
            return Email_Validator.Validate(Email) &&
                IsOwner_Validator.Validate(IsOwner) &&
                Profile_Validator.Validate(Profile);
        }

        public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$", true);
        public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorBase IsOwner_Validator = new ValidatorBase(true);
        public static ValidatorBase Profile_Validator = new ValidatorBase(true);
    }
}
