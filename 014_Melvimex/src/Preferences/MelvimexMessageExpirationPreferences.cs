/*
 * Stores expiration settings: whether an admin policy is set and used, whether expiration is set,
 * and an optional amount, unit and method. The optional values stay null when missing from the
 * JSON, whose keys equal the property names.
 */
namespace Melvimex.Preferences
{
	using Newtonsoft.Json;
	using Melvimex.Messages;

	public class MelvimexMessageExpirationPreferences : MelvimexPreferencesBase
	{
		[JsonProperty("AdminPolicyIsSet")]
		public bool AdminPolicyIsSet { get; set; }

		[JsonProperty("AdminPolicyIsUsed")]
		public bool AdminPolicyIsUsed { get; set; }

		[JsonProperty("ExpirationSet")]
		public bool ExpirationSet { get; set; }

		[JsonProperty("TimeValue")]
		public double? TimeValue { get; set; }

		[JsonProperty("TimeConstruct")]
		public TimeConstructType? TimeConstruct { get; set; }

		[JsonProperty("ExpirationMethod")]
		public ExpirationMethod? ExpirationMethod { get; set; }
	}
}
