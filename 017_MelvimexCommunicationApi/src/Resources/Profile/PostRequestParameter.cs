/*
 * JSON body for the profile update Post, with field names set by JsonProperty and optional fields
 * dropped when null. Unknown JSON members survive a round trip. Json.NET collects them into a
 * private extension dictionary on read, and the serialization callbacks copy them to and from the
 * public AdditionalProperties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Profile
{
    public class PostRequestParameter {
        /// <summary>
        /// Static and shared by every instance, so reassigning one changes validation everywhere.
        /// The Language pattern matches two or three lowercase ASCII letters, such as "en", but not
        /// "en-US".
        /// </summary>
        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, true);
        public static ValidatorString Language_Validator = new ValidatorString(null, null, "^[a-z]{2,3}$", false);
        public static ValidatorString NickName_Validator = new ValidatorString(255, 1, null, false);
        public static ValidatorString Timezone_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString AbsenceMessage_Validator = new ValidatorString(255, null, null, false);
        public static ValidatorString HolidayMessage_Validator = new ValidatorString(255, null, null, false);
        public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, null, null, false);

        /// <summary>
        /// No NullValueHandling here, so a null FullName is written as an explicit JSON null.
        /// </summary>
        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
        public string Language { get; set; }

        [JsonProperty("nickName", NullValueHandling = NullValueHandling.Ignore)]
        public string NickName { get; set; }

        [JsonProperty("timezone", NullValueHandling = NullValueHandling.Ignore)]
        public string Timezone { get; set; }

        [JsonProperty("absenceMessage", NullValueHandling = NullValueHandling.Ignore)]
        public string AbsenceMessage { get; set; }

        [JsonProperty("holidayMessage", NullValueHandling = NullValueHandling.Ignore)]
        public string HolidayMessage { get; set; }

        [JsonProperty("phoneNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Private so Json.NET's extension-data handling reads and writes it without exposing it;
        /// callers use AdditionalProperties.
        /// </summary>
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Copies into a new dictionary, so later edits to AdditionalProperties don't alter the
            // captured set; the values themselves are shared.
            if (_additionalProperties != null)
            {
                AdditionalProperties =
                    _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // When AdditionalProperties is null, the private dictionary keeps whatever it held
            // before, such as members from an earlier deserialization.
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// Validates the contents of PostRequestParameter
        /// </summary>
        /// <returns>
        /// True if all properties of PostRequestParameter are valid, false otherwise
        /// </returns>
        public bool Validate()
        {
            // The result rests on FullName's validator alone.
            return
                FullName_Validator.Validate(FullName);
        }
    }
}
