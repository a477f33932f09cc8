/*
 * Carries an error's optional code, details, list of error strings and message, each dropped from
 * JSON when null. Validate returns true without running any validator, so a message with every
 * field absent still passes. The static validators all end in false, matching those fields being
 * optional.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
	using Newtonsoft.Json;

    public class CommonErrorMessage 
    {    
        /// <summary>
        /// Held as double?, so a JSON integer code such as 404 is read as 404.0, and an absent code
        /// stays null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("code", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public double? Code { get; set; }
    
        [Newtonsoft.Json.JsonProperty("details", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Details { get; set; }
    
        /// <summary>
        /// An absent errors key stays null rather than becoming an empty list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("errors", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public System.Collections.Generic.ICollection<string> Errors { get; set; }
    
        [Newtonsoft.Json.JsonProperty("message", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Message { get; set; }
    
        public bool Validate()
        {
            return true;
        }
        /// <summary>
        /// The six arguments are null, an unset double, false, an unset double, false and false, so
        /// both double? slots are left unset.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorNumber Code_Validator = new Melvimex.Communication.Api.Base.ValidatorNumber(
        null,
        default(double?),
        false,
        default(double?),
        false,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Details_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorArray Errors_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(
        default(int?),
        default(int?),
        false,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Message_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
    }
}
