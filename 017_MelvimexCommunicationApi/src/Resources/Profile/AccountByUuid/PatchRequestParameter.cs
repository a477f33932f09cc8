/*
 * Describes the JSON body sent by Patch. Every profile field is nullable and skipped when null, so
 * only the fields a caller sets reach the request. Unknown JSON members survive a read-write round
 * trip through a private dictionary marked JsonExtensionData, and two Json.NET callbacks copy
 * between it and the public AdditionalProperties.
 */
namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
public class PatchRequestParameter {
        /// <summary>
        /// Json.NET ignores this public dictionary directly; its entries reach the JSON only by
        /// being copied into the private store just before serialization.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties{ get; set; }

        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }
        /// <summary>
        /// After reading, members with no matching property sit in the private store. For example,
        /// "foo" in {"nickName":"x","foo":1} ends up there. They are then copied into a new public
        /// dictionary, and the values themselves are not cloned.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        /// <summary>
        /// Before writing, a fresh copy of the public dictionary replaces the private store, so its
        /// entries appear as extra top-level members. If the public dictionary is null, the private
        /// store keeps whatever it already held.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context )
        {
            if (AdditionalProperties != null)
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }
        public static ValidatorBase AbsenceDisablesPush_Validator = new ValidatorBase(false);
        /// <summary>Gets the absenceDisablesPush</summary>
        [JsonProperty("absenceDisablesPush", NullValueHandling=NullValueHandling.Ignore)]
        public bool? AbsenceDisablesPush{ get; set; }
        /// <summary>
        /// Here the absence and holiday message validators take 255 as their first argument,
        /// whereas both response types build theirs with null.
        /// </summary>
        public static ValidatorString AbsenceMessage_Validator = new ValidatorString((int?)255, (int?)null, (string)null, false);
        /// <summary>Gets the absenceMessage</summary>
        [JsonProperty("absenceMessage", NullValueHandling=NullValueHandling.Ignore)]
        public string AbsenceMessage{ get; set; }
        public static ValidatorString FullName_Validator = new ValidatorString((int?)255, (int?)1, (string)null, false);
        /// <summary>Gets the fullName</summary>
        [JsonProperty("fullName", NullValueHandling=NullValueHandling.Ignore)]
        public string FullName{ get; set; }
        public static ValidatorString HolidayMessage_Validator = new ValidatorString((int?)255, (int?)null, (string)null, false);
        /// <summary>Gets the holidayMessage</summary>
        [JsonProperty("holidayMessage", NullValueHandling=NullValueHandling.Ignore)]
        public string HolidayMessage{ get; set; }
        public static ValidatorString Language_Validator = new ValidatorString((int?)null, (int?)null, (string)@"^[a-z]{2,3}$", false);
        /// <summary>Gets the language</summary>
        [JsonProperty("language", NullValueHandling=NullValueHandling.Ignore)]
        public string Language{ get; set; }
        public static ValidatorString NickName_Validator = new ValidatorString((int?)255, (int?)1, (string)null, false);
        /// <summary>Gets the nickName</summary>
        [JsonProperty("nickName", NullValueHandling=NullValueHandling.Ignore)]
        public string NickName{ get; set; }
        public static ValidatorString PhoneNumber_Validator = new ValidatorString((int?)255, (int?)null, (string)null, false);
        /// <summary>Gets the phoneNumber</summary>
        [JsonProperty("phoneNumber", NullValueHandling=NullValueHandling.Ignore)]
        public string PhoneNumber{ get; set; }
        /// <summary>
        /// Unlike in the response types, ShowRealSender is nullable here, so leaving it null omits
        /// it from the patch rather than sending false.
        /// </summary>
        public static ValidatorBase ShowRealSender_Validator = new ValidatorBase(false);
        /// <summary>Gets the showRealSender</summary>
        [JsonProperty("showRealSender", NullValueHandling=NullValueHandling.Ignore)]
        public bool? ShowRealSender{ get; set; }
        public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(false);
        /// <summary>Gets the showRealSenderDefault</summary>
        [JsonProperty("showRealSenderDefault", NullValueHandling=NullValueHandling.Ignore)]
        public bool? ShowRealSenderDefault{ get; set; }
        public static ValidatorString Timezone_Validator = new ValidatorString((int?)null, (int?)null, (string)null, false);
        /// <summary>Gets the timezone</summary>
        [JsonProperty("timezone", NullValueHandling=NullValueHandling.Ignore)]
        public string Timezone{ get; set; }
    /// <summary>
    /// Always returns true without consulting the static validators above, so Patch never reports
    /// this body to OnValidationError.
    /// </summary>
    public bool Validate()
        {
            return  ( 
                true
             );
        }

    }
}
