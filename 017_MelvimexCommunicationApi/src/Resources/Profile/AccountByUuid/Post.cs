/*
 * Describes the JSON shapes for posting to a profile account: the body a caller sends, the body a
 * 200 reply carries, and the reply wrapper that turns raw HTTP content into that body. Each
 * property pairs with a static validator. Validate calls only the validators of fields serialized
 * without NullValueHandling.Ignore, and those are the ones whose validator gets true as its last
 * argument. PostResponse parses its content on the first read of Content and keeps the result, so
 * once decoding yields an object the JSON is not read again.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Models;


namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid
{
    using Melvimex.Communication.Api.Base;
    /// <summary>
    /// Body of a 200 reply. Optional fields are left out of serialized JSON when null, while
    /// accountType, email, showRealSender and uuid are always written.
    /// </summary>
    public class PostOKContent : ResponseContent
    {
        public static ValidatorBase AbsenceDisablesPush_Validator = new ValidatorBase(false);

		[JsonProperty("absenceDisablesPush", NullValueHandling = NullValueHandling.Ignore)]
		public bool? AbsenceDisablesPush { get; set; }

        public static ValidatorString AbsenceMessage_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("absenceMessage", NullValueHandling = NullValueHandling.Ignore)]
		public string AbsenceMessage { get; set; }

        public static ValidatorBase AccountType_Validator = new ValidatorBase(true);

		[JsonProperty("accountType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
		public EAccountType AccountType { get; set; }

        public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);

		[JsonProperty("email")]
		public string Email { get; set; }

        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, false);

		[JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
		public string FullName { get; set; }

        public static ValidatorString HolidayMessage_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("holidayMessage", NullValueHandling = NullValueHandling.Ignore)]
		public string HolidayMessage { get; set; }

        /// <summary>
        /// The pattern accepts two or three lowercase ASCII letters, so "en" and "eng" pass but
        /// "EN" or "en-US" fail.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(null, null, "^[a-z]{2,3}$", false);

		[JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
		public string Language { get; set; }

        public static ValidatorString NickName_Validator = new ValidatorString(255, 1, null, false);

		[JsonProperty("nickName", NullValueHandling = NullValueHandling.Ignore)]
		public string NickName { get; set; }

        public static ValidatorString OrganizationLogo_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("organizationLogo", NullValueHandling = NullValueHandling.Ignore)]
		public string OrganizationLogo { get; set; }

        public static ValidatorString OrganizationName_Validator = new ValidatorString(255, 1, null, false);

		[JsonProperty("organizationName", NullValueHandling = NullValueHandling.Ignore)]
		public string OrganizationName { get; set; }

        public static ValidatorString OrganizationId_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("organizationId", NullValueHandling = NullValueHandling.Ignore)]
		public string OrganizationId { get; set; }

        public static ValidatorString Picture_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("picture", NullValueHandling = NullValueHandling.Ignore)]
		public string Picture { get; set; }

        public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, null, null, false);

		[JsonProperty("phoneNumber", NullValueHandling = NullValueHandling.Ignore)]
		public string PhoneNumber { get; set; }

        public static ValidatorString Registered_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("registered", NullValueHandling = NullValueHandling.Ignore)]
		public string Registered { get; set; }

        public static ValidatorBase ShowRealSender_Validator = new ValidatorBase(true);

		[JsonProperty("showRealSender")]
		public bool ShowRealSender { get; set; }

        public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(false);

		[JsonProperty("showRealSenderDefault", NullValueHandling = NullValueHandling.Ignore)]
		public bool? ShowRealSenderDefault { get; set; }

        public static ValidatorString Timezone_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("timezone", NullValueHandling = NullValueHandling.Ignore)]
		public string Timezone { get; set; }

        public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, true);

		[JsonProperty("uuid")]
		public string Uuid { get; set; }
		/// <summary>
		/// Checks only the four required fields. The &amp;&amp; stops at the first false, so if
		/// AccountType fails, Email, ShowRealSender and Uuid are not checked. Optional fields such
		/// as Language are never checked here, even though they carry validators.
		/// </summary>
		public bool Validate()
		{
			return AccountType_Validator.Validate(this.AccountType) &&
				Email_Validator.Validate(this.Email) &&
				ShowRealSender_Validator.Validate(this.ShowRealSender) &&
				Uuid_Validator.Validate(this.Uuid);
		}

    }

    /// <summary>
    /// Request body for the post. JSON members that match no property are kept in the
    /// extension-data dictionary and mirrored into AdditionalProperties.
    /// </summary>
    public class PostRequestParameter
    {
        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, true);

		[JsonProperty("fullName")]
		public string FullName { get; set; }

        public static ValidatorString Language_Validator = new ValidatorString(null, null, "^[a-z]{2,3}$", false);

		[JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
		public string Language { get; set; }

        public static ValidatorString NickName_Validator = new ValidatorString(255, 1, null, false);

		[JsonProperty("nickName", NullValueHandling = NullValueHandling.Ignore)]
		public string NickName { get; set; }

        public static ValidatorString Timezone_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("timezone", NullValueHandling = NullValueHandling.Ignore)]
		public string Timezone { get; set; }

        public static ValidatorString AbsenceMessage_Validator = new ValidatorString(255, null, null, false);

		[JsonProperty("absenceMessage", NullValueHandling = NullValueHandling.Ignore)]
		public string AbsenceMessage { get; set; }

        public static ValidatorString HolidayMessage_Validator = new ValidatorString(255, null, null, false);

		[JsonProperty("holidayMessage", NullValueHandling = NullValueHandling.Ignore)]
		public string HolidayMessage { get; set; }

        public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, null, null, false);

		[JsonProperty("phoneNumber", NullValueHandling = NullValueHandling.Ignore)]
		public string PhoneNumber { get; set; }

		/// <summary>
		/// Marked JsonIgnore so these entries are not also written as a nested
		/// "AdditionalProperties" object; they reach the JSON only through the private extension
		/// field.
		/// </summary>
		[JsonIgnore]
		public Dictionary<string, object> AdditionalProperties { get; set; }

		/// <summary>
		/// Json.NET fills this with any JSON members not mapped to a property when reading, and
		/// writes its entries back as top-level members when writing.
		/// </summary>
		[JsonExtensionData]
		private Dictionary<string, object> _additionalProperties { get; set; }

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// If the field is null, AdditionalProperties keeps whatever value it had. Otherwise a
			// fresh copy replaces it, e.g. {"fullName":"A","x":1} leaves AdditionalProperties
			// holding only x.
			if (_additionalProperties != null)
			{
				AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}

		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			// Copies the public dictionary into the extension field just before writing, so its
			// keys go out beside fullName and the other members. A null AdditionalProperties
			// leaves the field untouched, so entries captured on an earlier read are written
			// again.
			if (AdditionalProperties != null)
			{
				_additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}
		/// <summary>
		/// Only fullName is required here, so a body holding just that field passes; the other
		/// validators aren't consulted by this method.
		/// </summary>
		public bool Validate()
		{
			return FullName_Validator.Validate(this.FullName);
		}

    }

    public class PostResponse : Response
    {
        /// <summary>
        /// Holds the parsed 200 body after the first successful read and stays null for other
        /// status codes.
        /// </summary>
        private ResponseContent _typedContent;
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                else
                {
                    // Only 200 maps to a body type. Any other status leaves _typedContent null, so
                    // Content returns null and re-enters this switch on every read.
                    switch (this.StatusCode)
                    {
                        case HttpStatusCode.OK:
                        {
                            // ReadAsAsync deserializes with the default media-type formatters.
                            // GetResult blocks the calling thread until that finishes, which makes
                            // Content a synchronous property.
                            _typedContent = this.RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }
                }

                return _typedContent;
            }
        }


        /// <summary>
        /// Returns the typed 200 body, or null when the status was not 200, since the as-cast of a
        /// null Content gives null.
        /// </summary>
        public virtual PostOKContent ContentOK => this.Content as PostOKContent;

    }
}
