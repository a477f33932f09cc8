/*
 * Typed body of an OK reply from the accounts stats call. Validate starts from true and ands in
 * the shared static validator's verdict on Data, so a failed check returns false.
 */
namespace Melvimex.Communication.Api.Resources.Stats.Usage.Accounts
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Base;
    using Models;
    
    /// <summary>
	/// OK
	/// </summary>
    public class GetOKContent : ResponseContent
    {
		/// <summary>
		/// Chart Data
		/// </summary>
        [JsonProperty("data")]
        public ICollection<EntityStatsAccount> Data { get; set; }

		public static ValidatorArray Data_Validator = new ValidatorArray(null, null, false, true);

		public bool Validate()
        {
            bool ok = true;
            ok &= Data_Validator.Validate(this.Data);
            return ok;
        }
    }
}
