/*
 * Maps a JSON body's "items" array onto delegation profile objects and checks that list with one
 * static validator shared by every instance.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Delegates
{
	

	public class GetOKContent : ResponseContent
	{
		[JsonProperty("items")]
		public System.Collections.Generic.ICollection<DelegationProfileResponse> Items { get; set; }

		public static ValidatorArray Items_Validator = new Base.ValidatorArray(null, null, false, true);

		public bool Validate()
		{
			// The result depends on Items alone; nothing else is checked.
			return Items_Validator.Validate(Items);
		}
	}
}
