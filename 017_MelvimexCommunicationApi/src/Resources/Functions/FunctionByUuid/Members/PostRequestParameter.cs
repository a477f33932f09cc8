/*
 * Body sent when adding a member to a function; MembersResourceType.Post runs Validate only if
 * OnValidationError is set, then serializes the object as JSON.
 */
using Newtonsoft.Json;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Functions.FunctionByUuid.Members
{
	/// <summary>
    /// Content for &lt;see cref="MembersResourceType.Post"/&gt;
	/// </summary>
	public class PostRequestParameter
	{
		/// Validators
		public static ValidatorString Member_Validator = new ValidatorString(null, null, null, true);

		/// Constructor
		public PostRequestParameter() { }


        /// <summary>
        /// Written as the "member" key of the request JSON.
        /// </summary>
        [JsonProperty("member")]
        public string Member { get; set; }


		/// <summary>
		/// Validate this object
		/// </summary>
		public bool Validate()
		{
			// The leading true keeps every validator a uniform && clause.
			return (true
            && Member_Validator.Validate(Member));
		}
	}
}
