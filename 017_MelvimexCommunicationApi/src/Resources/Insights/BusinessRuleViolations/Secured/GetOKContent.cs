/*
 * Body of a successful secured-violations reply: a "data" array of label-value pairs, checked by
 * Validate through one static array validator.
 */
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.Insights.BusinessRuleViolations.Secured
{
	using Newtonsoft.Json;

	public class GetOKContent : Base.ResponseContent
	{
		[JsonProperty(PropertyName = "data")]
		public ICollection<Models.EntityLabelValuePair> Data { get; set; }



		public bool Validate()
		{
			return true
				&& Data_Validator.Validate(Data)
				;
		}
		public static Base.ValidatorArray Data_Validator = new Base.ValidatorArray(null, null, false, false);
	}
}
