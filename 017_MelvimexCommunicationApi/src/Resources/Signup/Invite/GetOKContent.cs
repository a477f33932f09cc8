/*
 * Holds the JSON body of a 200 OK reply to the signup invite GET, with the same invitation fields
 * and validators as the conflict body. GetResponse picks this type for status OK and exposes it
 * through ContentOK. Validate must be called explicitly, since deserializing alone runs none of
 * the static validators.
 */
using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Signup.Invite
{
    public partial class GetOKContent : ResponseContent
    {
        public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);

        [JsonProperty("email")]
        public string Email { get; set; }

        public static ValidatorBase Eligible_Validator = new ValidatorBase(true);

        /// <summary>
        /// Eligible and Status use TolerantStringEnumConverter instead of the default enum
        /// conversion, and both are among the fields Validate checks.
        /// </summary>
        [JsonProperty("eligible")]
        [JsonConverter(typeof(Base.TolerantStringEnumConverter))]
        public EAccountInviteEligible Eligible { get; set; }

        public static ValidatorBase ExpireDate_Validator = new ValidatorBase(false);

        /// <summary>
        /// Properties marked NullValueHandling.Ignore are dropped from output when null and keep
        /// their default when the JSON has null. Here these are exactly the seven whose validators
        /// are built with false.
        /// </summary>
        [JsonProperty("expireDate", NullValueHandling = NullValueHandling.Ignore)]
        public System.DateTimeOffset? ExpireDate { get; set; }

        public static ValidatorString FullName_Validator = new ValidatorString(255, null, null, false);

        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }

        public static ValidatorString InviteMessage_Validator = new ValidatorString(4096, null, null, false);

        [JsonProperty("inviteMessage", NullValueHandling = NullValueHandling.Ignore)]
        public string InviteMessage { get; set; }

        public static ValidatorString InviterEmail_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);

        [JsonProperty("inviterEmail")]
        public string InviterEmail { get; set; }

        public static ValidatorString InviterFullName_Validator = new ValidatorString(255, null, null, false);

        [JsonProperty("inviterFullName", NullValueHandling = NullValueHandling.Ignore)]
        public string InviterFullName { get; set; }

        public static ValidatorString InviterOrganisation_Validator = new ValidatorString(255, null, null, false);

        [JsonProperty("inviterOrganisation", NullValueHandling = NullValueHandling.Ignore)]
        public string InviterOrganisation { get; set; }

        public static ValidatorString NickName_Validator = new ValidatorString(255, null, null, false);

        [JsonProperty("nickName", NullValueHandling = NullValueHandling.Ignore)]
        public string NickName { get; set; }

        public static ValidatorBase NotificationSend_Validator = new ValidatorBase(true);

        /// <summary>
        /// Being a plain DateTimeOffset, a missing value reads as default(DateTimeOffset), while an
        /// explicit JSON null throws during deserialization.
        /// </summary>
        [JsonProperty("notificationSend")]
        public System.DateTimeOffset NotificationSend { get; set; }

        public static ValidatorBase ResponseDate_Validator = new ValidatorBase(false);

        [JsonProperty("responseDate", NullValueHandling = NullValueHandling.Ignore)]
        public System.DateTimeOffset? ResponseDate { get; set; }

        public static ValidatorBase Status_Validator = new ValidatorBase(true);

        [JsonProperty("status")]
        [JsonConverter(typeof(Base.TolerantStringEnumConverter))]
        public EAccountInviteStatus Status { get; set; }

        public bool Validate()
        {
            // Checks Email, Eligible, InviterEmail, NotificationSend and Status in that order and
            // stops at the first false. The seven properties with false validators are never
            // checked here.
            return Email_Validator.Validate(Email) && Eligible_Validator.Validate(Eligible) && InviterEmail_Validator.Validate(InviterEmail) && NotificationSend_Validator.Validate(NotificationSend) && Status_Validator.Validate(Status);
        }
    }
}
