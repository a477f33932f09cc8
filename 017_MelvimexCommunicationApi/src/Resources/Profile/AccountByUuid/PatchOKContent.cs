/*
 * Models the JSON body returned by a successful profile PATCH, and PatchResponse parses a 200
 * reply into this type. Its properties, validators and Validate have the same shape as the GET
 * result, but they are separate static fields. Reassigning a validator here therefore leaves the
 * GET type unchanged and affects every instance of this class.
 */
namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid
{
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
public class PatchOKContent : ResponseContent {
        
        /// <summary>
        /// Properties carrying NullValueHandling.Ignore are omitted from written JSON when null.
        /// accountType, email, showRealSender and uuid have no such setting and are written even
        /// when null under default serializer settings.
        /// </summary>
        public static ValidatorBase AbsenceDisablesPush_Validator = new ValidatorBase(false);
        /// <summary>Gets the absenceDisablesPush</summary>
        [JsonProperty("absenceDisablesPush", NullValueHandling=NullValueHandling.Ignore)]
        public bool? AbsenceDisablesPush{ get; set; }
        public static ValidatorString AbsenceMessage_Validator = new ValidatorString((int?)null, (int?)null, (string)null, false);
        /// <summary>Gets the absenceMessage</summary>
        [JsonProperty("absenceMessage", NullValueHandling=NullValueHandling.Ignore)]
        public string AbsenceMessage{ get; set; }
        /// <summary>
        /// The non-nullable enum goes through TolerantStringEnumConverter and keeps its default
        /// value when the JSON has no accountType key.
        /// </summary>
        public static ValidatorBase AccountType_Validator = new ValidatorBase(true);
        /// <summary>Gets the accountType</summary>
        [JsonProperty("accountType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EAccountType AccountType{ get; set; }
        public static ValidatorString Email_Validator = new ValidatorString((int?)255, (int?)null, (string)@"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
        /// <summary>Gets the email</summary>
        [JsonProperty("email")]
        public string Email{ get; set; }
        public static ValidatorString FullName_Validator = new ValidatorString((int?)255, (int?)1, (string)null, false);
        /// <summary>Gets the fullName</summary>
        [JsonProperty("fullName", NullValueHandling=NullValueHandling.Ignore)]
        public string FullName{ get; set; }
        public static ValidatorString HolidayMessage_Validator = new ValidatorString((int?)null, (int?)null, (string)null, false);
        /// <summary>Gets the holidayMessage</summary>
        [JsonProperty("holidayMessage", NullValueHandling=NullValueHandling.Ignore)]
        public string HolidayMessage{ get; set; }
        /// <summary>
        /// The pattern allows only two or three lowercase ASCII letters: "de" and "fra" pass, while
        /// "De" and "pt-BR" fail.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString((int?)null, (int?)null, (string)@"^[a-z]{2,3}$", false);
        /// <summary>Gets the language</summary>
        [JsonProperty("language", NullValueHandling=NullValueHandling.Ignore)]
        public string Language{ get; set; }
        public static ValidatorString NickName_Validator = new ValidatorString((int?)255, (int?)1, (string)null, false);
        /// <summary>Gets the nickName</summary>
        [JsonProperty("nickName", NullValueHandling=NullValueHandling.Ignore)]
        public string NickName{ get; set; }
        public static ValidatorString OrganizationLogo_Validator = new ValidatorString((int?)null, (int?)null, (string)null, false);
        /// <summary>Gets the organizationLogo</summary>
        [JsonProperty("organizationLogo", NullValueHandling=NullValueHandling.Ignore)]
        public string OrganizationLogo{ get; set; }
        public static ValidatorString OrganizationName_Validator = new ValidatorString((int?)255, (int?)1, (string)null, false);
        /// <summary>Gets the organizationName</summary>
        [JsonProperty("organizationName", NullValueHandling=NullValueHandling.Ignore)]
        public string OrganizationName{ get; set; }
        public static ValidatorString OrganizationId_Validator = new ValidatorString((int?)null, (int?)null, (string)null, false);
        /// <summary>Gets the organizationId</summary>
        [JsonProperty("organizationId", NullValueHandling=NullValueHandling.Ignore)]
        public string OrganizationId{ get; set; }
        public static ValidatorString Picture_Validator = new ValidatorString((int?)null, (int?)null, (string)null, false);
        /// <summary>Gets the picture</summary>
        [JsonProperty("picture", NullValueHandling=NullValueHandling.Ignore)]
        public string Picture{ get; set; }
        public static ValidatorString PhoneNumber_Validator = new ValidatorString((int?)255, (int?)null, (string)null, false);
        /// <summary>Gets the phoneNumber</summary>
        [JsonProperty("phoneNumber", NullValueHandling=NullValueHandling.Ignore)]
        public string PhoneNumber{ get; set; }
        public static ValidatorString Registered_Validator = new ValidatorString((int?)null, (int?)null, (string)null, false);
        /// <summary>Gets the registered</summary>
        [JsonProperty("registered", NullValueHandling=NullValueHandling.Ignore)]
        public string Registered{ get; set; }
        /// <summary>
        /// As a non-nullable bool, a missing showRealSender reads as false and cannot be told apart
        /// from an explicit false; ShowRealSenderDefault keeps null for a missing key.
        /// </summary>
        public static ValidatorBase ShowRealSender_Validator = new ValidatorBase(true);
        /// <summary>Gets the showRealSender</summary>
        [JsonProperty("showRealSender")]
        public bool ShowRealSender{ get; set; }
        public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(false);
        /// <summary>Gets the showRealSenderDefault</summary>
        [JsonProperty("showRealSenderDefault", NullValueHandling=NullValueHandling.Ignore)]
        public bool? ShowRealSenderDefault{ get; set; }
        public static ValidatorString Timezone_Validator = new ValidatorString((int?)null, (int?)null, (string)null, false);
        /// <summary>Gets the timezone</summary>
        [JsonProperty("timezone", NullValueHandling=NullValueHandling.Ignore)]
        public string Timezone{ get; set; }
        public static ValidatorString Uuid_Validator = new ValidatorString((int?)null, (int?)null, (string)null, true);
        /// <summary>Gets the uuid</summary>
        [JsonProperty("uuid")]
        public string Uuid{ get; set; }
        /// <summary>
        /// Only accountType, email, showRealSender and uuid are checked, which are the fields whose
        /// validators are built with true. The &amp;&amp; chain stops at the first failing
        /// validator, and the remaining validators are never consulted.
        /// </summary>
        public bool Validate()
        {
            return  (
                AccountType_Validator.Validate(AccountType) && 
                Email_Validator.Validate(Email) && 
                ShowRealSender_Validator.Validate(ShowRealSender) && 
                Uuid_Validator.Validate(Uuid)
            );
        }

    }
}
