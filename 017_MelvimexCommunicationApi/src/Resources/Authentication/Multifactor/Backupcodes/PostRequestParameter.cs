/*
 * JSON body for BackupcodesResourceType.Post, with a single token property that Json.NET leaves
 * out of the body when it is null.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes
{
    #region Usings

    #endregion

    /// <summary>
	/// Request of BackupcodesResourceType.Post
	/// </summary>
    public class PostRequestParameter
    {
        /// <summary>
		/// Verification token of currently active authentication factor
		/// </summary>
		[JsonProperty("token", NullValueHandling = NullValueHandling.Ignore)]
        // Generation Path: #/paths/BackupcodesResourceType_Post/parameters/schema/token
		public string Token { get; set; }
		public static ValidatorString Token_Validator = new ValidatorString(
            null,
            null,
            "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$",
            false
			);



        /// <summary>
        /// Returns true for any content, so Post never passes an instance of this type to
        /// OnValidationError.
        /// </summary>
        public bool Validate()
        {
            return
            true;
        }
    }
}
