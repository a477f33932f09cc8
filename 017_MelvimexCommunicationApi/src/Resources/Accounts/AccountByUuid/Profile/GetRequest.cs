/*
 * Holds the body of a successful profile read and turns a received HTTP response into it.
 * GetResponse keeps the raw status, content and headers from its base class. The first time
 * Content is read with status 200, it deserializes the body into GetOKContent and caches the
 * result, and ContentOK returns that object with its concrete type. For any other status both
 * return null. GetOKContent pairs each JSON property with a static validator, and its Validate
 * runs only the validators of the four properties that are written even when null.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System;
using System.Web;
using System.Runtime;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Net.Http.Formatting;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Profile
{
    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// Each validator is static, so all instances share it. The last constructor argument is
        /// true exactly for AccountType, Email, ShowRealSender and Uuid, the properties without
        /// NullValueHandling.Ignore, and these are the only ones Validate checks.
        /// </summary>
        public static ValidatorBase AbsenceDisablesPush_Validator = new ValidatorBase(false);
        [JsonProperty(PropertyName = "absenceDisablesPush", NullValueHandling = NullValueHandling.Ignore)]
        public System.Boolean? AbsenceDisablesPush { get; set; }

        public static ValidatorString AbsenceMessage_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty(PropertyName = "absenceMessage", NullValueHandling = NullValueHandling.Ignore)]
        public System.String AbsenceMessage { get; set; }

        public static ValidatorBase AccountType_Validator = new ValidatorBase(true);
        /// <summary>
        /// The enum is a value type, so it is always serialized. A body with no accountType leaves
        /// it at the enum's default value.
        /// </summary>
        [JsonProperty(PropertyName = "accountType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EAccountType AccountType { get; set; }

        public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
        [JsonProperty(PropertyName = "email")]
        public System.String Email { get; set; }

        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, false);
        [JsonProperty(PropertyName = "fullName", NullValueHandling = NullValueHandling.Ignore)]
        public System.String FullName { get; set; }

        public static ValidatorString HolidayMessage_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty(PropertyName = "holidayMessage", NullValueHandling = NullValueHandling.Ignore)]
        public System.String HolidayMessage { get; set; }

        /// <summary>
        /// The pattern admits two or three characters from a to z, so "en" and "deu" match while
        /// "e" and "en-US" do not.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(null, null, "^[a-z]{2,3}$", false);
        [JsonProperty(PropertyName = "language", NullValueHandling = NullValueHandling.Ignore)]
        public System.String Language { get; set; }

        public static ValidatorString NickName_Validator = new ValidatorString(255, 1, null, false);
        [JsonProperty(PropertyName = "nickName", NullValueHandling = NullValueHandling.Ignore)]
        public System.String NickName { get; set; }

        public static ValidatorString OrganizationLogo_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty(PropertyName = "organizationLogo", NullValueHandling = NullValueHandling.Ignore)]
        public System.String OrganizationLogo { get; set; }

        public static ValidatorString OrganizationName_Validator = new ValidatorString(255, 1, null, false);
        [JsonProperty(PropertyName = "organizationName", NullValueHandling = NullValueHandling.Ignore)]
        public System.String OrganizationName { get; set; }

        public static ValidatorString OrganizationId_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty(PropertyName = "organizationId", NullValueHandling = NullValueHandling.Ignore)]
        public System.String OrganizationId { get; set; }

        public static ValidatorString Picture_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty(PropertyName = "picture", NullValueHandling = NullValueHandling.Ignore)]
        public System.String Picture { get; set; }

        public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, null, null, false);
        [JsonProperty(PropertyName = "phoneNumber", NullValueHandling = NullValueHandling.Ignore)]
        public System.String PhoneNumber { get; set; }

        public static ValidatorString Registered_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty(PropertyName = "registered", NullValueHandling = NullValueHandling.Ignore)]
        public System.String Registered { get; set; }

        public static ValidatorBase ShowRealSender_Validator = new ValidatorBase(true);
        /// <summary>
        /// A non-nullable bool, so a body without showRealSender reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "showRealSender")]
        public System.Boolean ShowRealSender { get; set; }

        public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(false);
        [JsonProperty(PropertyName = "showRealSenderDefault", NullValueHandling = NullValueHandling.Ignore)]
        public System.Boolean? ShowRealSenderDefault { get; set; }

        public static ValidatorString Timezone_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty(PropertyName = "timezone", NullValueHandling = NullValueHandling.Ignore)]
        public System.String Timezone { get; set; }

        public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, true);
        [JsonProperty(PropertyName = "uuid")]
        public System.String Uuid { get; set; }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so after the first failing validator the later ones
        /// are not called. The other static validators are not consulted here.
        /// </summary>
        public bool Validate()
        {
            var result = true;
            result = result && AccountType_Validator.Validate(AccountType);
            result = result && Email_Validator.Validate(Email);
            result = result && ShowRealSender_Validator.Validate(ShowRealSender);
            result = result && Uuid_Validator.Validate(Uuid);
            return result;
        }

    }

    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        /// <summary>
        /// Caches the parsed body, so repeated reads of Content return the same object without
        /// deserializing again. A null result is not remembered, so the next read tries again.
        /// </summary>
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent = null;
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                // Only status 200 has a typed body. For any other status nothing is parsed and
                // Content stays null.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks the calling thread until the body is read and deserialized. A
                        // read or parse error is thrown from this getter.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// The as-cast yields null whenever Content is null, which happens for every status other
        /// than 200.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get
            {
                return Content as GetOKContent;
            }
        }
    }
}
