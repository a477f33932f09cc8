/*
 * Lists one user of a special organization with an id, an e-mail, a name, an EntitySpecialRole and
 * a status enum, and Validate checks all five.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityOrganizationSpecialUsersResponse
    {
        [JsonProperty("id")]
        public string Id {get; set;}

        [JsonProperty("email")]
        public string Email {get; set;}

        [JsonProperty("name")]
        public string Name {get; set;}

        [JsonProperty("role")]
        public EntitySpecialRole Role {get; set;}

        /// <summary>
        /// Status is converted by TolerantStringEnumConverter.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ESpecialUserStatusType Status {get; set;}

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);

        public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, true);

        public static ValidatorBase Role_Validator = new ValidatorBase(true);

        public static ValidatorBase Status_Validator = new ValidatorBase(true);

        /// <summary>
        /// Keeps declaration order, so Email is checked only once Id passes.
        /// </summary>
        public bool Validate()
        {
            return Id_Validator.Validate(Id)
                && Email_Validator.Validate(Email)
                && Name_Validator.Validate(Name)
                && Role_Validator.Validate(Role)
                && Status_Validator.Validate(Status);
        }
    }
}
