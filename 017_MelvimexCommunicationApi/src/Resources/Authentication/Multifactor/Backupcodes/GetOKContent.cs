using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes
{
    #region Usings

    #endregion

    /// <summary>
	/// BackupcodesResourceType resource represents the GET response.
	/// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
		/// A list of unused authcodes
		/// </summary>
		[JsonProperty("authcodes")]
        // Generation Path: #/paths/BackupcodesResourceType_Get/OK/Content/authcodes
		public ICollection<long> Authcodes { get; set; }
		/// <summary>
		/// The codes are numbers, so a leading zero in a code is lost.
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
        // Generation Path: #/paths/BackupcodesResourceType_Get/OK/Content/creationTime
		public DateTimeOffset CreationTime { get; set; }

		/// <summary>
		/// CreationTime is a value type, so a missing field reads as default, and a presence check
		/// cannot detect that.
		/// </summary>
		public static ValidatorBase CreationTime_Validator = new ValidatorBase(true);



        /// <summary>
        /// Both fields are required; the list may still be empty.
        /// </summary>
        public bool Validate()
        {
            return
            Authcodes_Validator.Validate(Authcodes) &&
            CreationTime_Validator.Validate(CreationTime);
        }
    }
}
