using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes
{
    #region Usings

    #endregion

    /// <summary>
	/// BackupcodesResourceType resource represents the POST response.
	/// </summary>
    public class PostOKContent : ResponseContent
    {
        /// <summary>
		/// A list of unused authcodes
		/// </summary>
		[JsonProperty("authcodes")]
        // Generation Path: #/paths/BackupcodesResourceType_Post/OK/Content/authcodes
		public ICollection<long> Authcodes { get; set; }
		/// <summary>
		/// The codes are held as numbers, so any leading zeros are dropped.
		/// </summary>
		public static ValidatorArray Authcodes_Validator = new ValidatorArray(
            null,
            null,
            false,
            true
			);

		/// <returns>
		/// backup codes creation time in ISO 8601
		/// </returns>
		[JsonProperty("creationTime")]
        // Generation Path: #/paths/BackupcodesResourceType_Post/OK/Content/creationTime
		public DateTimeOffset CreationTime { get; set; }

		/// <summary>
		/// A missing creation time reads as default and still passes this check.
		/// </summary>
		public static ValidatorBase CreationTime_Validator = new ValidatorBase(true);



        /// <summary>
        /// Renewed codes are checked the same way as the ones returned by GET.
        /// </summary>
        public bool Validate()
        {
            return
            Authcodes_Validator.Validate(Authcodes) &&
            CreationTime_Validator.Validate(CreationTime);
        }
    }
}
