/*
 * Defines the data shapes for a single conversation starter. The GET body describes the starter's
 * organization and its optional recipient and subject settings; the POST body carries the sender's
 * email with an optional name, recipient and subject. Each property has a static validator, but
 * each Validate method combines only some of them. GetResponse deserializes a 200 body into
 * GetOKContent on first access and caches it, while PostResponse adds nothing to the base
 * Response.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
namespace Melvimex.Communication.Api.Resources.ConversationStarters.ConversationStarterUuid
{
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Nullable flags stay null when the JSON omits them or sends null, unlike IsPersonal and
        /// IsSubjectEditable, which are plain bools and default to false.
        /// </summary>
        [JsonProperty("canOverwriteRecipient", NullValueHandling = NullValueHandling.Ignore)]
        public bool? CanOverwriteRecipient { get; set; }

        [JsonProperty("introductionText", NullValueHandling = NullValueHandling.Ignore)]
        public string IntroductionText { get; set; }

        [JsonProperty("isPersonal")]
        public bool IsPersonal { get; set; }

        [JsonProperty("isSubjectEditable")]
        public bool IsSubjectEditable { get; set; }

        [JsonProperty("isDatetimeAdded", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsDatetimeAdded { get; set; }

        [JsonProperty("organizationLogo", NullValueHandling = NullValueHandling.Ignore)]
        public string OrganizationLogo { get; set; }

        [JsonProperty("organizationName")]
        public string OrganizationName { get; set; }

        [JsonProperty("organizationalUnitId")]
        public string OrganizationalUnitId { get; set; }

        [JsonProperty("recipientEmail", NullValueHandling = NullValueHandling.Ignore)]
        public string RecipientEmail { get; set; }

        [JsonProperty("recipientFullName", NullValueHandling = NullValueHandling.Ignore)]
        public string RecipientFullName { get; set; }

        [JsonProperty("recipientPicture", NullValueHandling = NullValueHandling.Ignore)]
        public string RecipientPicture { get; set; }

        [JsonProperty("subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { get; set; }
        
        public static ValidatorBase CanOverwriteRecipient_Validator = new ValidatorBase(false);
        public static ValidatorString IntroductionText_Validator = new ValidatorString(4096, null, null, false);
        public static ValidatorBase IsPersonal_Validator = new ValidatorBase(true);
        public static ValidatorBase IsSubjectEditable_Validator = new ValidatorBase(true);
        public static ValidatorBase IsDatetimeAdded_Validator = new ValidatorBase(false);
        public static ValidatorString OrganizationLogo_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString OrganizationName_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString OrganizationalUnitId_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString RecipientEmail_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", false);
        public static ValidatorString RecipientFullName_Validator = new ValidatorString(255, 1, null, false);
        public static ValidatorString RecipientPicture_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString Subject_Validator = new ValidatorString(255, null, null, false);
        
        /// <summary>
        /// Checks only the two boolean flags plus the organization name and unit id; this method
        /// does not consult the recipient, subject, logo or nullable-flag validators.
        /// </summary>
        public bool Validate()
        {
            return 
              IsPersonal_Validator.Validate(this.IsPersonal) &&
              IsSubjectEditable_Validator.Validate(this.IsSubjectEditable) &&
              OrganizationName_Validator.Validate(this.OrganizationName) &&
              OrganizationalUnitId_Validator.Validate(this.OrganizationalUnitId);
        }
	}

	public class PostRequestParameter
	{
        /// <summary>
        /// Email is written even when null because it has no NullValueHandling.Ignore, while the
        /// three optional fields are dropped when null.
        /// </summary>
        [JsonProperty("email")]
		public string Email { get; set; }

        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
		public string FullName { get; set; }

        [JsonProperty("recipient", NullValueHandling = NullValueHandling.Ignore)]
		public string Recipient { get; set; }

        [JsonProperty("subject", NullValueHandling = NullValueHandling.Ignore)]
		public string Subject { get; set; }

        
        public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
        public static ValidatorString FullName_Validator = new ValidatorString(255, null, null, false);
        public static ValidatorString Recipient_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", false);
        public static ValidatorString Subject_Validator = new ValidatorString(255, null, null, false);
        
        /// <summary>
        /// Checks only Email, using a validator with the same address pattern as RecipientEmail;
        /// FullName, Recipient and Subject have validators that this method does not run.
        /// </summary>
        public bool Validate()
        {
            return 
              Email_Validator.Validate(this.Email);
        }
	}

	public class GetResponse : Response
	{
		private ResponseContent _typedContent;
		public override ResponseContent Content
		{
			get
			{
				if (_typedContent != null)
					return _typedContent;
				// Non-200 responses yield null here, and ContentOK passes that null through its as
				// cast.
				if (StatusCode == HttpStatusCode.OK)
					_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
				return _typedContent;
			}
		}

		public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }
	}

	/// <summary>
	/// Adds no typed body, so callers inspect StatusCode, ReasonPhrase and RawContent directly.
	/// </summary>
	public class PostResponse: Response
	{
	}
}
