/*
 * Parsed body of a 200 reply to the delegation list: the JSON "items" array as
 * DelegationProfileResponse objects, which Validate hands to one shared static array validator.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Delegations
{
	public class GetOKContent : ResponseContent
	{
		
		[JsonProperty("items")]
		public ICollection<DelegationProfileResponse> Items { get; set; }

		public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

	
		public bool Validate()
		{
			return
				Items_Validator.Validate(this.Items)
			;
		}
	
	}
}
