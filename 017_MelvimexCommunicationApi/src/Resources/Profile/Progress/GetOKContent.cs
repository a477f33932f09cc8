/*
 * Parsed body of an OK reply to the profile progress request: a status string plus a set of flags
 * about the account. Progress GetResponse creates it when the status is OK. Json.NET maps each
 * property from its camel-case JSON name, and Validate runs the static per-field validators in
 * turn.
 */
using System;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.Profile.Progress;

namespace Melvimex.Communication.Api.Resources.Profile.Progress
{
    /// <summary>
    /// Derives from ResponseContent so Response.Content can hold it; ContentOK casts back to this
    /// type.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Public static fields shared by every instance; replacing one changes the outcome of
        /// Validate for all objects.
        /// </summary>
        public static ValidatorString AssistedMailSubmissionStatus_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase CanChangePassword_Validator = new ValidatorBase(true);
        public static ValidatorBase CanSendFromWebapp_Validator = new ValidatorBase(true);
        public static ValidatorBase HasConnectedServices_Validator = new ValidatorBase(true);
        public static ValidatorBase HasJitp_Validator = new ValidatorBase(true);
        public static ValidatorBase HasPhoneNumber_Validator = new ValidatorBase(true);
        public static ValidatorBase HasProofOfDelivery_Validator = new ValidatorBase(true);
        /// <summary>
        /// Built with false, unlike the other flag validators.
        /// </summary>
        public static ValidatorBase HasRechtspraakbarCheck_Validator = new ValidatorBase(false);
        public static ValidatorBase HasSecondAuthenticationFactor_Validator = new ValidatorBase(true);
        public static ValidatorBase IsSignEnabled_Validator = new ValidatorBase(true);
        public static ValidatorBase MustVerifyPassword_Validator = new ValidatorBase(true);

        [JsonProperty("assistedMailSubmissionStatus")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public string AssistedMailSubmissionStatus { get; set; }

        /// <summary>
        /// Non-nullable bools keep false when the JSON member is missing, so absent and false look
        /// the same here.
        /// </summary>
        [JsonProperty("canChangePassword")]
        public bool CanChangePassword { get; set; }

        [JsonProperty("canSendFromWebapp")]
        public bool CanSendFromWebapp { get; set; }

        [JsonProperty("hasConnectedServices")]
        public bool HasConnectedServices { get; set; }

        [JsonProperty("hasJitp")]
        public bool HasJitp { get; set; }

        [JsonProperty("hasPhoneNumber")]
        public bool HasPhoneNumber { get; set; }

        [JsonProperty("hasProofOfDelivery")]
        public bool HasProofOfDelivery { get; set; }

        /// <summary>
        /// Nullable and skipped when null, so a missing or null value stays null instead of
        /// becoming false.
        /// </summary>
        [JsonProperty("hasRechtspraakbarCheck", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasRechtspraakbarCheck { get; set; }

        [JsonProperty("hasSecondAuthenticationFactor")]
        public bool HasSecondAuthenticationFactor { get; set; }

        [JsonProperty("isSignEnabled")]
        public bool IsSignEnabled { get; set; }

        [JsonProperty("mustVerifyPassword")]
        public bool MustVerifyPassword { get; set; }

        /// <summary>
        /// Validates the contents of GetOKContent
        /// </summary>
        /// <returns>
        /// True if all properties of GetOKContent are valid, false otherwise
        /// </returns>
        public bool Validate()
        {
            // Joined with &&, so evaluation stops at the first validator that returns false and
            // later ones are not called.
            return
                AssistedMailSubmissionStatus_Validator.Validate(AssistedMailSubmissionStatus) &&
                CanChangePassword_Validator.Validate(CanChangePassword) &&
                CanSendFromWebapp_Validator.Validate(CanSendFromWebapp) &&
                HasConnectedServices_Validator.Validate(HasConnectedServices) &&
                HasJitp_Validator.Validate(HasJitp) &&
                HasPhoneNumber_Validator.Validate(HasPhoneNumber) &&
                HasProofOfDelivery_Validator.Validate(HasProofOfDelivery) &&
                HasSecondAuthenticationFactor_Validator.Validate(HasSecondAuthenticationFactor) &&
                IsSignEnabled_Validator.Validate(IsSignEnabled) &&
                MustVerifyPassword_Validator.Validate(MustVerifyPassword);
        }
    }
}
