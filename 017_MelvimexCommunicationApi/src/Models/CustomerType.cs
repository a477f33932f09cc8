/*
 * Maps a subscription customer account record with snake_case JSON names onto nullable properties,
 * so absent members stay null and are left out on output. Only id and object are written even when
 * null, and Validate checks just those two through their validators. Unknown members are captured
 * on read and written back on output through a pair of serialization callbacks. Each validator is
 * a public static field shared by all instances, so reassigning one changes validation everywhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// Representation of a customer on subscriptions. <a href="https://api-explorer.recurly.com/explorer/2021-02-25/accounts#/definitions/Account">
    /// https://api-explorer.recurly.com/explorer/2021-02-25/accounts#/definitions/Account</a>
    /// </summary>
    public  class CustomerType {
        /// <summary>
        /// Allow direct debit
        /// </summary>
        [JsonProperty("allow_direct_debit", NullValueHandling = NullValueHandling.Ignore)]
        public bool? AllowDirectDebit { get; set; } = null;

        /// <summary>
        /// The nullable flag tells absent apart from false: null means the member was missing, and
        /// a null flag is skipped when writing.
        /// </summary>
        public static ValidatorBase AllowDirectDebit_Validator = new ValidatorBase(false);

        /// <summary>
        /// Auto collection
        /// </summary>
        [JsonProperty("auto_collection", NullValueHandling = NullValueHandling.Ignore)]
        public string AutoCollection { get; set; } = null;

        public static ValidatorString AutoCollection_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Card status
        /// </summary>
        [JsonProperty("card_status", NullValueHandling = NullValueHandling.Ignore)]
        public string CardStatus { get; set; } = null;

        public static ValidatorString CardStatus_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// The date the account was created.
        /// </summary>
        [JsonProperty("created_at", NullValueHandling = NullValueHandling.Ignore)]
        public long? CreatedAt { get; set; } = null;

        /// <summary>
        /// The date is held as a long? rather than a date type, so callers must convert it
        /// themselves. This code fixes no unit for it.
        /// </summary>
        public static ValidatorNumber CreatedAt_Validator = new ValidatorNumber(null, null, false, null, false, false);

        /// <summary>
        /// Deleted
        /// </summary>
        [JsonProperty("deleted", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Deleted { get; set; } = null;

        public static ValidatorBase Deleted_Validator = new ValidatorBase(false);

        /// <summary>
        /// Excess payments
        /// </summary>
        [JsonProperty("excess_payments", NullValueHandling = NullValueHandling.Ignore)]
        public long? ExcessPayments { get; set; } = null;

        public static ValidatorNumber ExcessPayments_Validator = new ValidatorNumber(null, null, false, null, false, false);

        /// <summary>
        /// Account ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; } = null;

        /// <summary>
        /// Id has no NullValueHandling.Ignore, so a null Id is written as an explicit null. Its
        /// validator is one of the two that Validate calls.
        /// </summary>
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// Net term days
        /// </summary>
        [JsonProperty("net_term_days", NullValueHandling = NullValueHandling.Ignore)]
        public long? NetTermDays { get; set; } = null;

        public static ValidatorNumber NetTermDays_Validator = new ValidatorNumber(null, null, false, null, false, false);

        /// <summary>
        /// Maps the JSON member named object. Like Id, it is written even when null and is checked
        /// by Validate.
        /// </summary>
        [JsonProperty("object")]
        public string Object { get; set; } = null;

        public static ValidatorString Object_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// PII cleared
        /// </summary>
        [JsonProperty("pii_cleared", NullValueHandling = NullValueHandling.Ignore)]
        public string PiiCleared { get; set; } = null;

        public static ValidatorString PiiCleared_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Preferred currency code
        /// </summary>
        [JsonProperty("preferred_currency_code", NullValueHandling = NullValueHandling.Ignore)]
        public string PreferredCurrencyCode { get; set; } = null;

        public static ValidatorString PreferredCurrencyCode_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Promotional credits
        /// </summary>
        [JsonProperty("promotional_credits", NullValueHandling = NullValueHandling.Ignore)]
        public long? PromotionalCredits { get; set; } = null;

        public static ValidatorNumber PromotionalCredits_Validator = new ValidatorNumber(null, null, false, null, false, false);

        /// <summary>
        /// Refundable credits
        /// </summary>
        [JsonProperty("refundable_credits", NullValueHandling = NullValueHandling.Ignore)]
        public long? RefundableCredits { get; set; } = null;

        public static ValidatorNumber RefundableCredits_Validator = new ValidatorNumber(null, null, false, null, false, false);

        /// <summary>
        /// Resource version
        /// </summary>
        [JsonProperty("resource_version", NullValueHandling = NullValueHandling.Ignore)]
        public double? ResourceVersion { get; set; } = null;

        /// <summary>
        /// Unlike the long? counters around it, ResourceVersion is a double?, so it can hold a
        /// fractional value.
        /// </summary>
        public static ValidatorNumber ResourceVersion_Validator = new ValidatorNumber(null, null, false, null, false, false);

        /// <summary>
        /// Taxability
        /// </summary>
        [JsonProperty("taxability", NullValueHandling = NullValueHandling.Ignore)]
        public string Taxability { get; set; } = null;

        public static ValidatorString Taxability_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Locale
        /// </summary>
        [JsonProperty("locale", NullValueHandling = NullValueHandling.Ignore)]
        public string Locale { get; set; } = null;

        public static ValidatorString Locale_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Unbilled charges
        /// </summary>
        [JsonProperty("unbilled_charges", NullValueHandling = NullValueHandling.Ignore)]
        public long? UnbilledCharges { get; set; } = null;

        public static ValidatorNumber UnbilledCharges_Validator = new ValidatorNumber(null, null, false, null, false, false);

        /// <summary>
        /// The date the account was updated. This date may change if underlying account details are updated. Updates to billing info do not affect this date.
        /// </summary>
        [JsonProperty("updated_at", NullValueHandling = NullValueHandling.Ignore)]
        public long? UpdatedAt { get; set; } = null;

        public static ValidatorNumber UpdatedAt_Validator = new ValidatorNumber(null, null, false, null, false, false);

        /// <summary>
        /// Json.NET ignores this property itself. It is filled only by OnDeserialized when extras
        /// were present, and otherwise stays null.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        /// <summary>
        /// Receives each JSON member that has no matching property during deserialization, and
        /// supplies the extra members during serialization.
        /// </summary>
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // When the input had no unknown members this stays null, and AdditionalProperties
            // keeps its previous value.
            if (_additionalProperties != null)
            {
                // A separate dictionary is built, so edits to AdditionalProperties do not alter
                // the captured data. The values are not cloned, so both dictionaries refer to the
                // same value objects.
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // If AdditionalProperties is null, the private dictionary is left as it was, so
            // members captured on read are still written.
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// No other validator is consulted, so a null CreatedAt or a Locale of any content still
        /// passes. The &amp;&amp; stops at the first failing check, so Object is not validated when
        /// Id fails.
        /// </summary>
        public bool Validate() {
            
            return Id_Validator.Validate(Id) && Object_Validator.Validate(Object);
            
        }
    }

}
