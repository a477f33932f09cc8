/*
 * Holds the body for updating an invite by PUT, which the resource type's Put method serializes.
 * Every named property is nullable and skipped when null, so only the fields that are set get
 * written. Extra fields travel through AdditionalProperties. It is copied into a private
 * extension-data dictionary just before serialization and copied back out just after
 * deserialization.
 */
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.Invites.InviteByUuid
{
    public  class PutRequestParameter
    {
        /// <summary>
        /// The full_name property
        /// </summary>
        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorString FullName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, false);

        /// <summary>
        /// The invite_message property
        /// </summary>
        [JsonProperty("inviteMessage", NullValueHandling = NullValueHandling.Ignore)]
        public string InviteMessage { get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorString InviteMessage_Validator = new Melvimex.Communication.Api.Base.ValidatorString(4096, null, null, false);

        /// <summary>
        /// The status property
        /// </summary>
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EAccountInviteStatus? Status { get; set; }
        /// <summary>
        /// Status is nullable, so leaving it unset omits "status" instead of sending the enum's
        /// default value.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase Status_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);

        /// <summary>
        /// The send_notification property
        /// </summary>
        [JsonProperty("sendNotification", NullValueHandling = NullValueHandling.Ignore)]
        public bool? SendNotification { get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorBase SendNotification_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);

        /// <summary>
        /// Json.NET ignores this public copy; its contents reach the JSON only through the
        /// callbacks below.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object>  AdditionalProperties { get; set; }
        /// <summary>
        /// Runs after reading, when the private dictionary holds any JSON properties that matched
        /// no declared member.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (this._additionalProperties != null)
                this.AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv=>kv.Value);
        }
        /// <summary>
        /// Runs before writing; ToDictionary builds a fresh dictionary, so the serializer never
        /// works on the caller's instance.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (this.AdditionalProperties != null)
                this._additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv=>kv.Value);
        }

        /// <summary>
        /// Json.NET still uses this dictionary although it is private, because of the attribute.
        /// Its entries are written as top-level properties beside fullName and the rest, so an
        /// entry "k" with value 1 adds "k":1 to the body.
        /// </summary>
        [JsonExtensionData]
        private Dictionary<string, object>  _additionalProperties { get; set; }
    
        /// <summary>
        /// Always returns true, so none of the validators above change the outcome of Put's
        /// validation step.
        /// </summary>
        public bool Validate()
        {
            return
                true
                ;
        }
    }
}
