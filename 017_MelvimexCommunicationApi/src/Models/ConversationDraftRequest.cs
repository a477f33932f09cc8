/*
 * Carries the fields of a draft to be created, serialized with Newtonsoft.Json. Members marked
 * NullValueHandling.Ignore are dropped from the output when null rather than written as null. Each
 * property except Recipients has a static validator. Validate calls just the three built with a
 * final true argument (Body, CreatorType and Files), which are also the three properties without
 * NullValueHandling.Ignore. Unmapped JSON members round-trip through the private extension
 * dictionary and AdditionalProperties.
 */
namespace Melvimex.Communication.Api.Models
{
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Melvimex.Communication.Api.Base;

	public class ConversationDraftRequest
	{
		[Newtonsoft.Json.JsonPropertyAttribute("body", Required=Newtonsoft.Json.Required.Default)]
		public string Body { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("contentType", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string ContentType { get; set; }

		/// <summary>
		/// CreatorType is a non-nullable enum, so it is always written, and
		/// TolerantStringEnumConverter reads and writes it just as it does DraftType.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("creatorType", Required=Newtonsoft.Json.Required.Default)]
		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public EDraftCreatorType CreatorType { get; set; }

		/// <summary>
		/// Nullable, so an absent draft type stays null and, with NullValueHandling.Ignore, is not
		/// written at all.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("draftType", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public EDraftType? DraftType { get; set; }

		/// <summary>
		/// Written as null when unset, unlike DocumentIds, which is omitted when null.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("files", Required=Newtonsoft.Json.Required.Default)]
		public System.Collections.Generic.ICollection<string> Files { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("documentIds", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<string> DocumentIds { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("emailProperties", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public EmailProperties EmailProperties { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("messageDefinitionId", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string MessageDefinitionId { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("userClassifications", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public EntityUserClassifications UserClassifications { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("scheduledExpiration", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public ScheduledExpirationRequest ScheduledExpiration { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("subject", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Subject { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("recipients", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<Recipient> Recipients { get; set; }


		/// <summary>
		/// The serializer skips this property itself; it is a public view of the private extension
		/// dictionary, filled by a copy after reading.
		/// </summary>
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
			// If AdditionalProperties is null, the private dictionary keeps whatever it already
			// held, so members captured on read are still written.
			if(AdditionalProperties != null)
			{
				_additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}

		public static ValidatorString Body_Validator = new ValidatorString(null, null, null, true);
		/// <summary>
		/// text/plain, text/html and application/melvimex-special+json all match this pattern; the
		/// validator is not part of Validate.
		/// </summary>
		public static ValidatorString ContentType_Validator = new ValidatorString(null, null, "^(text/(plain|html))|(application/melvimex-special\\+json)$", false);
		public static ValidatorBase CreatorType_Validator = new ValidatorBase(true);
		public static ValidatorBase DraftType_Validator = new ValidatorBase(false);
		/// <summary>
		/// Unlike DocumentIds_Validator, this one ends in true and is called from Validate.
		/// </summary>
		public static ValidatorArray Files_Validator = new ValidatorArray(null, 0, true, true);
		public static ValidatorArray DocumentIds_Validator = new ValidatorArray(null, 0, true, false);
		public static ValidatorBase EmailProperties_Validator = new ValidatorBase(false);
		public static ValidatorString MessageDefinitionId_Validator = new ValidatorString(null, null, null, false);
		public static ValidatorBase UserClassifications_Validator = new ValidatorBase(false);
		public static ValidatorBase ScheduledExpiration_Validator = new ValidatorBase(false);
		public static ValidatorString Subject_Validator = new ValidatorString(255, 0, null, false);


		public bool Validate()
		{
			// Runs in short-circuit order, so a failing Body check skips CreatorType and Files.
			// The other validators, such as Subject_Validator, are reachable only by calling them
			// directly.
			return Body_Validator.Validate(Body) && CreatorType_Validator.Validate(CreatorType) && Files_Validator.Validate(Files);		}

}


}
