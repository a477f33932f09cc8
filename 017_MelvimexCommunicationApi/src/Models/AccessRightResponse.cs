/*
 * Models an access right as JSON with an id, an access type read through the tolerant enum
 * converter, and optional challenge information that is left out of output when null. Validate
 * checks only the two fields whose validators end in true, Id and then AccessType. The static
 * validators are shared by every instance.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;

    public class AccessRightResponse 
    {    
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public string Id { get; set; }
    
        [Newtonsoft.Json.JsonProperty("accessType", Required = Newtonsoft.Json.Required.Default)]
		[JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EAccessRightType AccessType { get; set; }
    
        [Newtonsoft.Json.JsonProperty("challengeInformation", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string ChallengeInformation { get; set; }
    
        /// <summary>
        /// The &amp;&amp; chain stops at the first failure. ChallengeInformation is never examined,
        /// so any value, including null, passes.
        /// </summary>
        public bool Validate()
        {
            return Id_Validator.Validate(Id) && AccessType_Validator.Validate(AccessType);
        }
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorBase AccessType_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorString ChallengeInformation_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
    }
}
