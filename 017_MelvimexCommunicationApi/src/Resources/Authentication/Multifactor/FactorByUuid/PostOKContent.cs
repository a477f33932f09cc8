using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.FactorByUuid
{
    #region Usings

    #endregion

    /// <summary>
	/// FactorByUuidResourceType resource represents the POST response.
	/// </summary>
    public class PostOKContent : ResponseContent
    {
        /// <returns>
		/// Flag indicating if backup code or totp has been used to authenticate
		/// </returns>
		[JsonProperty("wasBackupCode", NullValueHandling = NullValueHandling.Ignore)]
        // Generation Path: #/paths/Factor_by_uuidResourceType_Post/OK/Content/wasBackupCode
		public bool? WasBackupCode { get; set; }

		/// <summary>
		/// The missing properties stay null because of NullValueHandling.Ignore.
		/// </summary>
		public static ValidatorBase WasBackupCode_Validator = new ValidatorBase(false);

		/// <summary>
		/// The more privileged scopes
		/// </summary>
		[JsonProperty("scope", NullValueHandling = NullValueHandling.Ignore)]
        // Generation Path: #/paths/Factor_by_uuidResourceType_Post/OK/Content/scope
		public string Scope { get; set; }
		/// <summary>
		/// Scope holds space-separated words of letters, digits, '_' or '-', for example "read
		/// write-all".
		/// </summary>
		public static ValidatorString Scope_Validator = new ValidatorString(
            null,
            null,
            "^[-\\w]+(?: [-\\w]+)*$",
            false
			);

		/// <summary>
		/// Flag indicating if the user is authenticated with 2 factor authentication.
		/// </summary>
		[JsonProperty("mfa_required", NullValueHandling = NullValueHandling.Ignore)]
        // Generation Path: #/paths/Factor_by_uuidResourceType_Post/OK/Content/mfa_required
		public bool? MfaRequired { get; set; }

		public static ValidatorBase MfaRequired_Validator = new ValidatorBase(false);



        /// <summary>
        /// Every field is optional, so validation always succeeds.
        /// </summary>
        public bool Validate()
        {
            return
            true;
        }
    }
}
