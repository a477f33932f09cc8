/*
 * Models one authentication factor: an id, optional challenge information omitted when null, and a
 * factor type read through the tolerant enum converter. Validate checks Id and then FactorType,
 * stopping at the first failure.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;

    public class AuthFactor 
    {    
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public string Id { get; set; }
    
        [Newtonsoft.Json.JsonProperty("challengeInformation", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string ChallengeInformation { get; set; }
    
        /// <summary>
        /// Because this enum is non-nullable, a missing factorType key leaves the enum's default
        /// value rather than null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("factorType", Required = Newtonsoft.Json.Required.Default)]
		[JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EFactorType FactorType { get; set; }
    
        public bool Validate()
        {
            // ChallengeInformation has a validator but is not part of this check, so null or any
            // string passes.
            return Id_Validator.Validate(Id) && FactorType_Validator.Validate(FactorType);
        }
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorString ChallengeInformation_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorBase FactorType_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        true
        );
    }
}
