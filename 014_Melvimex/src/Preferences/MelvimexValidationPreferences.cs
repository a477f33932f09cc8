/*
 * Validation section of the preferences JSON: a list of action preferences under "actions",
 * starting empty.
 */
namespace Melvimex.Preferences
{
	using Newtonsoft.Json;
	using System.Collections.Generic;

	public class MelvimexValidationPreferences : MelvimexPreferencesBase
	{
		[JsonProperty("actions")]
		public List<MelvimexActionPreferences> Actions { get; set; }

		public MelvimexValidationPreferences()
		{
			Actions = new List<MelvimexActionPreferences>();
		}
	}
}
