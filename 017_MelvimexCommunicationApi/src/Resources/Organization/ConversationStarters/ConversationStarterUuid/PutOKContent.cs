/*
 * Typed body of a 200 reply to a conversation starter PUT, read by PutResponse. It declares the
 * same properties, JSON names and validators as PutRequestParameter. The properties marked to
 * ignore nulls are exactly those whose validators take true as their last argument.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ConversationStarters.ConversationStarterUuid
{
    public class PutOKContent : ResponseContent
    {
        [JsonProperty("description")]
		public string Description { get; set; }

        /// <summary>
        /// Omitted from JSON when null, as is each property below that has
        /// NullValueHandling.Ignore.
        /// </summary>
        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
		public string Email { get; set; }

        /// <summary>
        /// Declared bool? so that a reply without this field reads as null rather than false.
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
        /// Plain bool: if the reply omits it, it reads as false.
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
    /// Runs only the Description, IntroductionText and IsPersonal validators, the ones built with
    /// false as their last argument, in that order. It stops at the first that fails.
    /// </summary>
    public bool Validate()
    {
        return Description_Validator.Validate(Description) && IntroductionText_Validator.Validate(IntroductionText) && IsPersonal_Validator.Validate(IsPersonal);
    }
    }
}
