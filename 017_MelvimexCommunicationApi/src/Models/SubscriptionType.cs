/*
 * A JSON model of a subscription record with snake_case member names, made up mostly of nullable
 * numbers, flags and strings, plus a dictionary for members it does not map. Reading fills the
 * private extension data, OnDeserialized copies it into AdditionalProperties, and OnSerializing
 * copies that back before writing. As a result, unmapped members can be read, edited and written
 * again. Each property has a static validator, but Validate checks only Id and Object. These are
 * the two properties that are written even when null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models {
    /// <summary>
    /// SubscriptionType
    /// </summary>
    public class SubscriptionType  {
        /// <summary>
        /// Nullable, so an absent member stays distinguishable from zero. With
        /// NullValueHandling.Ignore, a null value is not written at all.
        /// </summary>
        [JsonProperty("billing_period", NullValueHandling = NullValueHandling.Ignore)]
        public long? BillingPeriod {get; set;}

        [JsonProperty("billing_period_unit", NullValueHandling = NullValueHandling.Ignore)]
        public string BillingPeriodUnit {get; set;}

        /// <summary>
        /// Timestamp-like values such as this one are held as plain long numbers. No conversion to
        /// a date type happens here, so callers interpret the number themselves.
        /// </summary>
        [JsonProperty("created_at", NullValueHandling = NullValueHandling.Ignore)]
        public long? CreatedAt {get; set;}

        [JsonProperty("currency_code", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrencyCode {get; set;}

        [JsonProperty("customer_id", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerId {get; set;}

        /// <summary>
        /// bool? keeps three states: true, false and not present.
        /// </summary>
        [JsonProperty("deleted", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Deleted {get; set;}

        [JsonProperty("due_invoices_count", NullValueHandling = NullValueHandling.Ignore)]
        public long? DueInvoicesCount {get; set;}

        [JsonProperty("has_scheduled_changes", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasScheduledChanges {get; set;}

        /// <summary>
        /// Unlike most properties here, this one is written as null when unset, and Validate checks
        /// it through Id_Validator.
        /// </summary>
        [JsonProperty("id")]
        public string Id {get; set;}

        [JsonProperty("next_billing_at", NullValueHandling = NullValueHandling.Ignore)]
        public long? NextBillingAt {get; set;}

        /// <summary>
        /// Named Object in C#, it maps the JSON member "object". Like Id, it is written even when
        /// null and is checked by Validate.
        /// </summary>
        [JsonProperty("object")]
        public string Object {get; set;}

        [JsonProperty("plan_amount", NullValueHandling = NullValueHandling.Ignore)]
        public long? PlanAmount {get; set;}

        [JsonProperty("plan_free_quantity", NullValueHandling = NullValueHandling.Ignore)]
        public long? PlanFreeQuantity {get; set;}

        [JsonProperty("plan_id", NullValueHandling = NullValueHandling.Ignore)]
        public string PlanId {get; set;}

        [JsonProperty("plan_quantity", NullValueHandling = NullValueHandling.Ignore)]
        public long? PlanQuantity {get; set;}

        [JsonProperty("plan_unit_price", NullValueHandling = NullValueHandling.Ignore)]
        public long? PlanUnitPrice {get; set;}

        /// <summary>
        /// The only floating-point field in this model. It still uses a ValidatorNumber, like the
        /// long fields do.
        /// </summary>
        [JsonProperty("resource_version", NullValueHandling = NullValueHandling.Ignore)]
        public double? ResourceVersion {get; set;}

        [JsonProperty("started_at", NullValueHandling = NullValueHandling.Ignore)]
        public long? StartedAt {get; set;}

        /// <summary>
        /// Held as a free string rather than an enum, so any value the JSON holds is accepted on
        /// read.
        /// </summary>
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status {get; set;}

        [JsonProperty("trial_end", NullValueHandling = NullValueHandling.Ignore)]
        public long? TrialEnd {get; set;}

        [JsonProperty("trial_start", NullValueHandling = NullValueHandling.Ignore)]
        public long? TrialStart {get; set;}

        [JsonProperty("updated_at", NullValueHandling = NullValueHandling.Ignore)]
        public long? UpdatedAt {get; set;}

        /// <summary>
        /// Separate from the private extension dictionary. Edits made here reach the output only
        /// after OnSerializing copies them across.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) {
            // The private dictionary is null when the JSON had no unmapped members, which leaves
            // AdditionalProperties null.
            if (_additionalProperties != null) {
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context) {
            // If AdditionalProperties is null, the private dictionary keeps its earlier contents,
            // so members captured at deserialization are still written.
            if (AdditionalProperties != null) {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// The number validators all share one argument pattern with false as the last argument,
        /// matching the optional properties. Only Id and Object get validators with true last.
        /// </summary>
        public static ValidatorNumber BillingPeriod_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorString BillingPeriodUnit_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorNumber CreatedAt_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorString CurrencyCode_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString CustomerId_Validator = new ValidatorString(null, null, null, false);
        /// <summary>
        /// Boolean flags use ValidatorBase with false, like the other optional properties.
        /// </summary>
        public static ValidatorBase Deleted_Validator = new ValidatorBase(false);
        public static ValidatorNumber DueInvoicesCount_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorBase HasScheduledChanges_Validator = new ValidatorBase(false);
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorNumber NextBillingAt_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorString Object_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorNumber PlanAmount_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorNumber PlanFreeQuantity_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorString PlanId_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorNumber PlanQuantity_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorNumber PlanUnitPrice_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorNumber ResourceVersion_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorNumber StartedAt_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorString Status_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorNumber TrialEnd_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorNumber TrialStart_Validator = new ValidatorNumber(null, null, false, null, false, false);
        public static ValidatorNumber UpdatedAt_Validator = new ValidatorNumber(null, null, false, null, false, false);

        /// <summary>
        /// Checks Id, then Object, and returns false at the first failure. An instance with every
        /// other property null still passes.
        /// </summary>
        public bool Validate() {
            if (!Id_Validator.Validate(Id)) { return false; }
            if (!Object_Validator.Validate(Object)) { return false; }
            return true;
        }
    }
}
