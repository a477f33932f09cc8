/*
 * JSON body for FactorByUuidResourceType.Post, holding a single response string that Json.NET
 * leaves out when it is null.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.FactorByUuid
{
    #region Usings

    #endregion

    /// <summary>
	/// Request of FactorByUuidResourceType.Post
	/// </summary>
    public class PostRequestParameter
    {
		[JsonProperty("response", NullValueHandling = NullValueHandling.Ignore)]
        // Generation Path: #/paths/Factor_by_uuidResourceType_Post/parameters/schema/response
		public string Response { get; set; }
		public static ValidatorString Response_Validator = new ValidatorString(
            null,
            null,
            null,
            false
			);



        /// <summary>
        /// Returns true for any content, so Post's OnValidationError check always passes for this
        /// type.
        /// </summary>
        public bool Validate()
        {
            return
            true;
        }
    }
}
