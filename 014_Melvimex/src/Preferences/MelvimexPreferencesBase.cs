/*
 * Gives every preferences class a ToString that returns its JSON, using each subclass's
 * JsonProperty keys.
 */
namespace Melvimex.Preferences
{
	using Newtonsoft.Json;

	public class MelvimexPreferencesBase
	{
		public override string ToString()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
