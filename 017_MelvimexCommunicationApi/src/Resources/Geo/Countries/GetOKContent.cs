using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Geo.Countries
{
	/// <summary>
	/// Response Content for Status Code 200
	/// The countries are returned.
	/// </summary>
	public class GetOKContent : ResponseContent
	{
		/// Constructor
		public GetOKContent() 
		{
		}
		/// Used for serialization of additional properties (e.g. CustomConfiguration)
		[JsonIgnore]
		public Dictionary<string, string> AdditionalProperties {get;set;}
		/// <summary>
		/// Any JSON member without a matching property lands here.
		/// </summary>
		[JsonExtensionData]
		private Dictionary<string, object> _additionalProperties {get;set;} // will store all as string even if they are not of type string

		/// <summary>
		/// Each value is turned into text with ToString, so nested objects and arrays become their
		/// JSON text.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context) 
		{
			// When the body has no extra members, AdditionalProperties stays null.
			if(_additionalProperties != null)
			{
				AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value?.ToString());
			}
		}

		/// <summary>
		/// Copies the public map back into the extension data before writing, so extra members
		/// round-trip.
		/// </summary>
		[OnSerializing]
		private void OnSerializing(StreamingContext context) 
		{
			if(AdditionalProperties != null)
			{
				_additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => (object) kv.Value);
			}
		}
	}
}
