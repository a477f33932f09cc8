/*
 * Exposes a reply body of arbitrary keys with long values. The two callbacks copy these between
 * Json.NET's private extension map and the public map.
 */
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Communication.Api.Resources.Geo.Phonenumbers
{
	using Newtonsoft.Json;
	using System.Runtime.Serialization;

	public class GetOKContent : Base.ResponseContent
	{
		[JsonIgnore]
		public Dictionary<string, long> AdditionalProperties { get; set; }

		[JsonExtensionData]
		private Dictionary<string, object> _additionalProperties { get; set; }


		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			// Each value is re-parsed from its JSON text: {"x": 7} gives AdditionalProperties["x"]
			// = 7, while a string such as "abc" throws.
			if (_additionalProperties != null)
				AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => JsonConvert.DeserializeObject<long>(kv.Value.ToString()));
		}


		[OnSerializing]
		void OnSerializing(StreamingContext context)
		{
			if (AdditionalProperties != null)
				_additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => (object)kv.Value);
		}
	}
}
