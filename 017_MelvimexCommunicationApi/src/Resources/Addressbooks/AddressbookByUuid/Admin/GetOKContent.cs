/*
 * Deserialization target for a 200 reply from the address book admin GET, mapped from JSON by the
 * JsonProperty names. Its Validate method chains one static validator per property. The
 * GetResponse that produces this object never calls Validate, so any check happens only when a
 * caller invokes it.
 */
using System.Collections.Generic;
using System.Net.Http;

using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Admin
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("acceptedNotificationCustomMessage")]
        public string AcceptedNotificationCustomMessage { get; set; }

        /// <summary>
        /// When the JSON omits allowSignup, it stays false, the bool default; memberCount likewise
        /// stays 0.
        /// </summary>
        [JsonProperty("allowSignup")]
        public bool AllowSignup { get; set; }

        [JsonProperty("approvedDomains")]
        public string ApprovedDomains { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("memberCount")]
        public long MemberCount { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Newtonsoft.Json fills an ICollection property with a List when the array is present and
        /// leaves it null when it is absent; SignupLinks behaves the same way.
        /// </summary>
        [JsonProperty("owners")]
        public ICollection<AddressBookMemberExtended> Owners { get; set; }

        [JsonProperty("rejectedNotificationCustomMessage")]
        public string RejectedNotificationCustomMessage { get; set; }

        [JsonProperty("signupLinks")]
        public ICollection<AddressBookSignupLink> SignupLinks { get; set; }

        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// Short-circuits on &amp;&amp;: the first failing validator returns false and the later
        /// ones are not run, so the result does not say which property failed.
        /// </summary>
        public bool Validate()
        {
            // Owners and SignupLinks are passed through a ValidatorBase cast, so those two calls
            // bind to a Validate member declared on ValidatorBase.
            return AcceptedNotificationCustomMessage_Validator.Validate(AcceptedNotificationCustomMessage) &&
                AllowSignup_Validator.Validate(AllowSignup) &&
                ApprovedDomains_Validator.Validate(ApprovedDomains) &&
                Color_Validator.Validate(Color) &&
                Description_Validator.Validate(Description) &&
                MemberCount_Validator.Validate(MemberCount) &&
                Name_Validator.Validate(Name) &&
                ((ValidatorBase)Owners_Validator).Validate(Owners) &&
                RejectedNotificationCustomMessage_Validator.Validate(RejectedNotificationCustomMessage) &&
                ((ValidatorBase)SignupLinks_Validator).Validate(SignupLinks) &&
                Uuid_Validator.Validate(Uuid);
        }

        /// <summary>
        /// These fields are public static, not readonly: every instance shares these objects, and
        /// reassigning one changes Validate for all GetOKContent objects in this namespace.
        /// </summary>
        public static ValidatorString AcceptedNotificationCustomMessage_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase AllowSignup_Validator = new ValidatorBase(true);
        public static ValidatorString ApprovedDomains_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString Color_Validator = new ValidatorString(255, null, null, true);
        public static ValidatorString Description_Validator = new ValidatorString(255, null, null, true);
        public static ValidatorNumber MemberCount_Validator = new ValidatorNumber(null, null, false, null, false, true);
        public static ValidatorString Name_Validator = new ValidatorString(255, null, null, true);
        public static ValidatorArray Owners_Validator = new ValidatorArray(null, null, false, true);
        public static ValidatorString RejectedNotificationCustomMessage_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorArray SignupLinks_Validator = new ValidatorArray(null, null, false, true);
        public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, true);
    }
}
