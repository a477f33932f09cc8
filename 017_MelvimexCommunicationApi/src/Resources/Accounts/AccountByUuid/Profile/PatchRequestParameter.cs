/*
 * Carries the fields of a profile update body. Every property is nullable and skipped when null,
 * so serializing writes only the fields the caller set. For example, setting just NickName
 * produces a body containing only nickName. JSON properties that match no declared field are
 * captured in a private extension dictionary and copied to and from the public
 * AdditionalProperties by serialization callbacks, so unknown fields survive a read-then-write
 * round trip.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System;
using System.Web;
using System.Linq;
using System.Runtime;
using System.Runtime.Serialization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Collections.Generic;
using System.Net.Http.Formatting;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Profile
{
    public class PatchRequestParameter
    {
        public static ValidatorBase AbsenceDisablesPush_Validator = new ValidatorBase(false);
        [JsonProperty(PropertyName = "absenceDisablesPush", NullValueHandling = NullValueHandling.Ignore)]
        public System.Boolean? AbsenceDisablesPush { get; set; }

        /// <summary>
        /// Unlike the response models, the message fields here get the same numeric argument as the
        /// name fields.
        /// </summary>
        public static ValidatorString AbsenceMessage_Validator = new ValidatorString(255, null, null, false);
        [JsonProperty(PropertyName = "absenceMessage", NullValueHandling = NullValueHandling.Ignore)]
        public System.String AbsenceMessage { get; set; }

        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, false);
        [JsonProperty(PropertyName = "fullName", NullValueHandling = NullValueHandling.Ignore)]
        public System.String FullName { get; set; }

        public static ValidatorString HolidayMessage_Validator = new ValidatorString(255, null, null, false);
        [JsonProperty(PropertyName = "holidayMessage", NullValueHandling = NullValueHandling.Ignore)]
        public System.String HolidayMessage { get; set; }

        public static ValidatorString Language_Validator = new ValidatorString(null, null, "^[a-z]{2,3}$", false);
        [JsonProperty(PropertyName = "language", NullValueHandling = NullValueHandling.Ignore)]
        public System.String Language { get; set; }

        public static ValidatorString NickName_Validator = new ValidatorString(255, 1, null, false);
        [JsonProperty(PropertyName = "nickName", NullValueHandling = NullValueHandling.Ignore)]
        public System.String NickName { get; set; }

        public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, null, null, false);
        [JsonProperty(PropertyName = "phoneNumber", NullValueHandling = NullValueHandling.Ignore)]
        public System.String PhoneNumber { get; set; }

        public static ValidatorBase ShowRealSender_Validator = new ValidatorBase(false);
        [JsonProperty(PropertyName = "showRealSender", NullValueHandling = NullValueHandling.Ignore)]
        public System.Boolean? ShowRealSender { get; set; }

        public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(false);
        [JsonProperty(PropertyName = "showRealSenderDefault", NullValueHandling = NullValueHandling.Ignore)]
        public System.Boolean? ShowRealSenderDefault { get; set; }

        public static ValidatorString Timezone_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty(PropertyName = "timezone", NullValueHandling = NullValueHandling.Ignore)]
        public System.String Timezone { get; set; }
        /// <summary>
        /// The serializer ignores this public dictionary. It is exchanged with
        /// _additionalProperties only in the two callbacks below.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, Object> AdditionalProperties { get; set; }

        /// <summary>
        /// On read, Json.NET collects unmapped properties here. On write, it emits these entries as
        /// top-level JSON properties.
        /// </summary>
        [JsonExtensionData]
        private Dictionary<string, Object> _additionalProperties { get; set; }

        /// <summary>
        /// Runs after reading and copies the extras into a new dictionary. For
        /// {"fullName":"A","x":1}, AdditionalProperties ends up holding only x. If nothing was
        /// captured, AdditionalProperties keeps its previous value.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// Runs before writing, so the caller's entries are written out. If AdditionalProperties is
        /// null, the private dictionary is not cleared, and extras from an earlier read are still
        /// written.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// Returns true without calling any of the validators declared above, so no field rule is
        /// checked on this path.
        /// </summary>
        public bool Validate()
        {
            var result = true;
            return result;
        }

    }

}
