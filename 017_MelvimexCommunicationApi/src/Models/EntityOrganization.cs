/*
 * Carries an organization's settings to and from JSON: branding names, feature flags, an optional
 * logo, contact and organizational units. Validate checks the non-optional part. Properties marked
 * NullValueHandling.Ignore are left out of the output when null, and each of them has a validator
 * whose last argument is false. Every property without that marking has a validator ending in true
 * and is checked in Validate, so keep the two in step when adding a property.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityOrganization
    {
        [JsonProperty("brandings")]
        public ICollection<string> Brandings {get; set;}

        /// <summary>
        /// This is a plain bool, so a missing "canInviteAccounts" reads as false, the same as an
        /// explicit false.
        /// </summary>
        [JsonProperty("canInviteAccounts")]
        public bool CanInviteAccounts {get; set;}

        [JsonProperty("currentBranding")]
        public string CurrentBranding {get; set;}

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id {get; set;}

        [JsonProperty("isInboundDirectDeliveryEnabled")]
        public bool IsInboundDirectDeliveryEnabled {get; set;}

        /// <summary>
        /// This is nullable and ignored when null, so the JSON can carry true, false or no member
        /// at all, and null is written as an absent "isViaSubmissionEnabled".
        /// </summary>
        [JsonProperty("isViaSubmissionEnabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsViaSubmissionEnabled {get; set;}

        [JsonProperty("logo", NullValueHandling = NullValueHandling.Ignore)]
        public string Logo {get; set;}

        [JsonProperty("name")]
        public string Name {get; set;}

        [JsonProperty("ntaCompliantSending", NullValueHandling = NullValueHandling.Ignore)]
        public bool? NtaCompliantSending {get; set;}

        /// <summary>
        /// Each EntityOrganizationalUnit has its own Validate, which the chain below does not call,
        /// so check units separately when their content matters.
        /// </summary>
        [JsonProperty("organizationalUnits", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<EntityOrganizationalUnit> OrganizationalUnits {get; set;}

        [JsonProperty("primaryBusinessContact", NullValueHandling = NullValueHandling.Ignore)]
        public EntityPrimaryBusinessContact PrimaryBusinessContact {get; set;}

        [JsonProperty("showRealSenderDefault")]
        public bool ShowRealSenderDefault {get; set;}

        [JsonProperty("hideNewAccountPassword", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HideNewAccountPassword {get; set;}

        [JsonProperty("useRbacAdminRoles", NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseRbacAdminRoles {get; set;}

        /// <summary>
        /// Static fields are shared by every instance, so replacing one of these validators changes
        /// Validate for all organizations.
        /// </summary>
        public static ValidatorArray Brandings_Validator = new ValidatorArray(null, 1, true, true);

        public static ValidatorBase CanInviteAccounts_Validator = new ValidatorBase(true);

        public static ValidatorString CurrentBranding_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, false);

        public static ValidatorBase IsInboundDirectDeliveryEnabled_Validator = new ValidatorBase(true);

        public static ValidatorBase IsViaSubmissionEnabled_Validator = new ValidatorBase(false);

        public static ValidatorString Logo_Validator = new ValidatorString(null, null, null, false);

        public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, true);

        public static ValidatorBase NtaCompliantSending_Validator = new ValidatorBase(false);

        public static ValidatorArray OrganizationalUnits_Validator = new ValidatorArray(null, null, true, false);

        public static ValidatorBase PrimaryBusinessContact_Validator = new ValidatorBase(false);

        public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(true);

        public static ValidatorBase HideNewAccountPassword_Validator = new ValidatorBase(false);

        public static ValidatorBase UseRbacAdminRoles_Validator = new ValidatorBase(false);

        /// <summary>
        /// Runs six validators with &amp;&amp;, in the order listed, and the first false result
        /// ends evaluation. For example, if CurrentBranding is rejected, the Name check never runs.
        /// </summary>
        public bool Validate()
        {
            return Brandings_Validator.Validate(Brandings)
                && CanInviteAccounts_Validator.Validate(CanInviteAccounts)
                && CurrentBranding_Validator.Validate(CurrentBranding)
                && IsInboundDirectDeliveryEnabled_Validator.Validate(IsInboundDirectDeliveryEnabled)
                && Name_Validator.Validate(Name)
                && ShowRealSenderDefault_Validator.Validate(ShowRealSenderDefault);
        }
    }
}
