/*
 * Typed body of an OK reply from the time series stats call, holding one entry per topic. Validate
 * starts from true and ands in the shared static validator's verdict on DataByTopic, so a failed
 * check returns false.
 */
namespace Melvimex.Communication.Api.Resources.Stats.Usage.TimeSeries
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
		/// Response Data for Each Topic
		/// </summary>
        [JsonProperty("dataByTopic")]
        public ICollection<EntityDataByTopic> DataByTopic { get; set; }

		public static ValidatorArray DataByTopic_Validator = new ValidatorArray(null, null, false, true);

		public bool Validate()
        {
            bool ok = true;
            ok &= DataByTopic_Validator.Validate(this.DataByTopic);
            return ok;
        }
    }
}
