/*
 * Body for the POST on one Medvrij enabled service: a single enabled flag. The flag is not
 * nullable, so it is always serialized, as false when unset. Validate runs its static validator.
 */
namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId
{
    public class PostRequestParameter
    {
        public static Melvimex.Communication.Api.Base.ValidatorBase Enabled_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
            true
        );
        [Newtonsoft.Json.JsonProperty("enabled")]
        public bool Enabled { get; set; }
		
        public bool Validate()
        {
            // This single validator decides whether Post calls OnValidationError.
            return           Enabled_Validator.Validate(this.Enabled);
        }
    }
}
