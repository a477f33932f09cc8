/*
 * Maps no named members, so every JSON member ends up in the private extension dictionary. The
 * callbacks copy that dictionary to AdditionalProperties after reading and back before writing, so
 * an object that is read and written again keeps its members.
 */
namespace Melvimex.Communication.Api.Models
{
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Melvimex.Communication.Api.Base;

	public class ContextType
	{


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

}


}
