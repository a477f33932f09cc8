/*
 * Describes a connected service by id, type, display name and an enabled flag, all of them written
 * to JSON even when null. Validate runs the four validators in order and stops at the first
 * failure.
 */
namespace Melvimex.Communication.Api.Models
{
    using System;
	using Newtonsoft.Json;

    public class ConnectedServiceEntity 
    {    
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public string Id { get; set; }
    
        /// <summary>
        /// Type is a string, not an enum, yet its JSON passes through the converter named in the
        /// attribute. It is checked by a string validator with no pattern, so no fixed list of
        /// values is enforced here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default)]
		[JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public string Type { get; set; }
    
        [Newtonsoft.Json.JsonProperty("displayName", Required = Newtonsoft.Json.Required.Default)]
        public string DisplayName { get; set; }
    
        /// <summary>
        /// This is a bool, so a missing enabled key reads as false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("enabled", Required = Newtonsoft.Json.Required.Default)]
        public bool Enabled { get; set; }
    
        public bool Validate()
        {
            // The order decides only which failure ends the chain; the overall result is the same
            // either way.
            return Id_Validator.Validate(Id) && Type_Validator.Validate(Type) && DisplayName_Validator.Validate(DisplayName) && Enabled_Validator.Validate(Enabled);
        }
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Type_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorString DisplayName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorBase Enabled_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        true
        );
    }
}
