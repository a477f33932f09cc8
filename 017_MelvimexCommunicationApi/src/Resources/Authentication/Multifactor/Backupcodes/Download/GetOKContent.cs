using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes.Download
{
    #region Usings

    #endregion

    /// <summary>
	/// DownloadResourceType resource represents the GET response.
	/// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <returns>
		/// Download token of currently active authentication factor
		/// </returns>
		[JsonProperty("token")]
        // Generation Path: #/paths/BackupcodesResourceType_Download_Get/OK/Content/token
		public string Token { get; set; }
		/// <summary>
		/// The token is required, but it has no length or format limits.
		/// </summary>
		public static ValidatorString Token_Validator = new ValidatorString(
            null,
            null,
            null,
            true
			);



        /// <summary>
        /// Only the presence of the token is checked.
        /// </summary>
        public bool Validate()
        {
            return
            Token_Validator.Validate(Token);
        }
    }
}
