/*
 * Body of a successful by-violation reply: the "data" array of violation entities, which Validate
 * hands to the single static array validator.
 */
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.Insights.BusinessRuleViolations.ByViolation
{
	using Newtonsoft.Json;

	public class GetOKContent : Base.ResponseContent
	{
		[JsonProperty(PropertyName = "data")]
		public ICollection<Models.EntityBusinessRuleViolations> Data { get; set; }



		public bool Validate()
		{
			return true
				&& Data_Validator.Validate(Data)
				;
		}
		public static Base.ValidatorArray Data_Validator = new Base.ValidatorArray(null, null, false, false);
	}
}
