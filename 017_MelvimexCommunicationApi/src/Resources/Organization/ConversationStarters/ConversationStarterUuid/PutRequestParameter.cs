/*
 * Request body for updating a conversation starter, serialized under its JsonProperty names, with
 * one static validator per property. Properties with NullValueHandling.Ignore are left out of the
 * JSON when null, so an unset Email or Subject is not sent at all. Description and
 * IntroductionText are written even when null.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ConversationStarters.ConversationStarterUuid
{
    public class PutRequestParameter
    {
        [JsonProperty("description")]
		public string Description { get; set; }

        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
		public string Email { get; set; }

        /// <summary>
        /// Nullable, so leaving it unset omits it from the body instead of sending false.
        /// </summary>
        [JsonProperty("isValidEmail", NullValueHandling = NullValueHandling.Ignore)]
		public bool? IsValidEmail { get; set; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
		public string Id { get; set; }

        [JsonProperty("introductionText")]
		public string IntroductionText { get; set; }

        [JsonProperty("subject", NullValueHandling = NullValueHandling.Ignore)]
		public string Subject { get; set; }

        /// <summary>
        /// Plain bool, always written, so leaving it unset sends false.
        /// </summary>
        [JsonProperty("isPersonal")]
		public bool IsPersonal { get; set; }

        [JsonProperty("isDatetimeAdded", NullValueHandling = NullValueHandling.Ignore)]
		public bool? IsDatetimeAdded { get; set; }

        [JsonProperty("isSubjectEditable", NullValueHandling = NullValueHandling.Ignore)]
		public bool? IsSubjectEditable { get; set; }

        [JsonProperty("canOverwriteRecipient", NullValueHandling = NullValueHandling.Ignore)]
		public bool? CanOverwriteRecipient { get; set; }
public static ValidatorString Description_Validator = new ValidatorString(255, null, null, false);
public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
public static ValidatorBase IsValidEmail_Validator = new ValidatorBase(true);
public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
public static ValidatorString IntroductionText_Validator = new ValidatorString(4096, null, null, false);
public static ValidatorString Subject_Validator = new ValidatorString(255, null, null, true);
public static ValidatorBase IsPersonal_Validator = new ValidatorBase(false);
public static ValidatorBase IsDatetimeAdded_Validator = new ValidatorBase(true);
public static ValidatorBase IsSubjectEditable_Validator = new ValidatorBase(true);
public static ValidatorBase CanOverwriteRecipient_Validator = new ValidatorBase(true);
    /// <summary>
    /// Runs the Description, IntroductionText and IsPersonal validators, the ones built with false
    /// as their last argument. &amp;&amp; stops at the first failure, so a failing Description
    /// means IntroductionText is not checked.
    /// </summary>
    public bool Validate()
    {
        return Description_Validator.Validate(Description) && IntroductionText_Validator.Validate(IntroductionText) && IsPersonal_Validator.Validate(IsPersonal);
    }
    }
}
