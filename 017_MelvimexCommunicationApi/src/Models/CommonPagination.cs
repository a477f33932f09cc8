/*
 * Holds paging figures: total, offset and limit, each an optional long dropped from JSON when
 * null. Validate returns true for any values, including all null, and the three number validators
 * share identical settings.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;

    public class CommonPagination 
    {    
        /// <summary>
        /// Being a long?, an absent total stays null, which is distinct from 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("total", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public long? Total { get; set; }
    
        [Newtonsoft.Json.JsonProperty("offset", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public long? Offset { get; set; }
    
        /// <summary>
        /// Nothing in this class relates offset or limit to total.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("limit", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public long? Limit { get; set; }
    
        public bool Validate()
        {
            return true;
        }
        /// <summary>
        /// These are the same six arguments as CommonErrorMessage.Code_Validator: both double?
        /// slots are unset and every flag is false.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorNumber Total_Validator = new Melvimex.Communication.Api.Base.ValidatorNumber(
        null,
        default(double?),
        false,
        default(double?),
        false,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorNumber Offset_Validator = new Melvimex.Communication.Api.Base.ValidatorNumber(
        null,
        default(double?),
        false,
        default(double?),
        false,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorNumber Limit_Validator = new Melvimex.Communication.Api.Base.ValidatorNumber(
        null,
        default(double?),
        false,
        default(double?),
        false,
        false
        );
    }
}
