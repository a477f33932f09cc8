/*
 * Describes one conversation event with its time, type, originator and subject, read and written
 * by Newtonsoft.Json. Unmapped members are kept through the extension dictionary. All four
 * properties have validators built with a final true argument, and Validate checks them in
 * declaration order, stopping at the first failure.
 */
namespace Melvimex.Communication.Api.Models
{
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Melvimex.Communication.Api.Base;

	public class ConversationEvent
	{
		/// <summary>
		/// Non-nullable, so a missing member leaves default(DateTimeOffset) for Created_Validator
		/// to check.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("created", Required=Newtonsoft.Json.Required.Default)]
		public System.DateTimeOffset Created { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("eventType", Required=Newtonsoft.Json.Required.Default)]
		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public EConversationEventType EventType { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("originator", Required=Newtonsoft.Json.Required.Default)]
		public string Originator { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("subject", Required=Newtonsoft.Json.Required.Default)]
		public string Subject { get; set; }


		[Newtonsoft.Json.JsonIgnore]
		public Dictionary<string, object> AdditionalProperties { get; set; }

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

		public static ValidatorBase Created_Validator = new ValidatorBase(true);
		public static ValidatorBase EventType_Validator = new ValidatorBase(true);
		public static ValidatorString Originator_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
		/// <summary>
		/// Subject uses the same length argument and address pattern as Originator.
		/// </summary>
		public static ValidatorString Subject_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);


		public bool Validate()
		{
			return Created_Validator.Validate(Created) && EventType_Validator.Validate(EventType) && Originator_Validator.Validate(Originator) && Subject_Validator.Validate(Subject);		}

}


}
