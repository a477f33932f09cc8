/*
 * Holds the plan that GetResponse deserializes when GET website/chargebee/plans/{plan_id} returns
 * HTTP OK. Each JSON member maps to one property through its JsonProperty name. Members with no
 * matching property are collected during deserialization and exposed through AdditionalProperties.
 * Before serialization, edits made to AdditionalProperties are copied back so they are written
 * out. Validate checks Id only.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Website.Chargebee.Plans.PlanById
{
    /// <summary>  
    /// Plan response content
    /// </summary>
    public class GetOKContent : ResponseContent
    {
		public static ValidatorString Id_Validator = new ValidatorString(null,null,null,true);
		
        /// <summary>
        /// Id has no NullValueHandling.Ignore, so a null Id is written as null; the other
        /// properties are left out when null.
        /// </summary>
        [JsonProperty("id")]
        public  string Id { get; set; }
        
		public static ValidatorString Name_Validator = new ValidatorString(null,null,null,false);
		
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }
        
		public static ValidatorString InvoiceName_Validator = new ValidatorString(null,null,null,false);
		
        [JsonProperty("invoice_name", NullValueHandling = NullValueHandling.Ignore)]
        public string InvoiceName { get; set; }
        
		public static ValidatorString InvoiceNameDutch_Validator = new ValidatorString(null,null,null,false);
		
        [JsonProperty("invoice_name_dutch", NullValueHandling = NullValueHandling.Ignore)]
        public string InvoiceNameDutch { get; set; }
        
		public static ValidatorString Description_Validator = new ValidatorString(null,null,null,false);
		
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }
        
		public static ValidatorString DescriptionDutch_Validator = new ValidatorString(null,null,null,false);
		
        [JsonProperty("description_dutch", NullValueHandling = NullValueHandling.Ignore)]
        public string DescriptionDutch { get; set; }
        
		public static ValidatorString CurrencyCode_Validator = new ValidatorString(null,null,null,false);
		
        [JsonProperty("currency_code", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrencyCode { get; set; }
        
		public static ValidatorNumber Period_Validator = new ValidatorNumber(null,null,false,null,false,false);
		
        /// <summary>
        /// Nullable, so a plan without a period keeps null instead of 0.
        /// </summary>
        [JsonProperty("period", NullValueHandling = NullValueHandling.Ignore)]
        public long? Period { get; set; }
        
		public static ValidatorString PeriodUnit_Validator = new ValidatorString(null,null,null,false);
		
        [JsonProperty("period_unit", NullValueHandling = NullValueHandling.Ignore)]
        public string PeriodUnit { get; set; }
        
		public static ValidatorArray Tiers_Validator = new ValidatorArray(null,null,false,false);
		
        /// <summary>
        /// Each tier is an EntityPlanTier; a missing or null "tiers" member leaves the collection
        /// null rather than empty.
        /// </summary>
        [JsonProperty("tiers", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection< Api.Models.EntityPlanTier>  Tiers { get; set; }
        
        /// <summary>
        /// Any <a href="http://www.newtonsoft.com/json/help/html/ExtensionData.htm">extension data</a> that should be included on the resource when it is serialized or deserialized.
        /// </summary>
		[JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

		/// <summary>
		/// Newtonsoft fills this with JSON members that match no property and writes its entries
		/// back out as top-level members when serializing.
		/// </summary>
		[JsonExtensionData]
		private Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// ToDictionary copies the entries into a new dictionary, so changes made through
        /// AdditionalProperties do not reach the private dictionary until OnSerializing runs. When
        /// the private dictionary is null, AdditionalProperties keeps its current value.
        /// </summary>
        [OnDeserialized]  
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
                AdditionalProperties = System.Linq.Enumerable.ToDictionary(_additionalProperties, kv => kv.Key, kv => kv.Value);
        }

        /// <summary>
        /// Runs before writing, so entries added or removed through AdditionalProperties are
        /// serialized. If AdditionalProperties is null, whatever deserialization captured is
        /// written unchanged.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
                _additionalProperties = System.Linq.Enumerable.ToDictionary(AdditionalProperties, kv => kv.Key, kv => kv.Value);
        }
        
        /// <summary>
        /// Returns true whenever Id passes, even if Name, Period, Tiers or any other field is
        /// missing.
        /// </summary>
        public bool Validate()
        {
            return Id_Validator.Validate(Id);
        }
    }
}
