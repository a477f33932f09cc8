/*
 * Wraps a customer and a subscription for JSON exchange through Newtonsoft.Json. JSON members it
 * does not map go into a private extension dictionary, and two serialization callbacks mirror that
 * dictionary into the public AdditionalProperties. Validate runs the two static validators in
 * order and returns false at the first one that fails.
 */
namespace Melvimex.Communication.Api.Models
{
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Melvimex.Communication.Api.Base;

	public class ContentType
	{
		[Newtonsoft.Json.JsonPropertyAttribute("customer", Required=Newtonsoft.Json.Required.Default)]
		public CustomerType Customer { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("subscription", Required=Newtonsoft.Json.Required.Default)]
		public SubscriptionType Subscription { get; set; }


		[Newtonsoft.Json.JsonIgnore]
		public Dictionary<string, object> AdditionalProperties { get; set; }

		/// <summary>
		/// Newtonsoft.Json fills this from unmatched members when reading, and writes its entries
		/// back as top-level members when writing.
		/// </summary>
		[JsonExtensionData]
		private Dictionary<string, object> _additionalProperties { get; set; }

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			if(_additionalProperties != null)
			{
				AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}

		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			if(AdditionalProperties != null)
			{
				_additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}

		public static ValidatorBase Customer_Validator = new ValidatorBase(true);
		public static ValidatorBase Subscription_Validator = new ValidatorBase(true);


		public bool Validate()
		{
			return Customer_Validator.Validate(Customer) && Subscription_Validator.Validate(this.Subscription);		}

}


}
