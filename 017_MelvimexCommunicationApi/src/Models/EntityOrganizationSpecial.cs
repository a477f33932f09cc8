/*
 * Describes a special organization with an id, a name, optional description and additional info,
 * and its roles. Validate checks the id, the name and the roles.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityOrganizationSpecial
    {
        [JsonProperty("id")]
        public string Id {get; set;}

        [JsonProperty("name")]
        public string Name {get; set;}

        /// <summary>
        /// Left out of the JSON when null. Like AdditionalInfo, it has a validator ending in false
        /// and is not among the checks in Validate.
        /// </summary>
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description {get; set;}

        [JsonProperty("additionalInfo", NullValueHandling = NullValueHandling.Ignore)]
        public string AdditionalInfo {get; set;}

        [JsonProperty("roles")]
        public ICollection<EntitySpecialRole> Roles {get; set;}

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// Takes the same (255, 1, null, true) arguments as the Name validator of
        /// EntityOrganization.
        /// </summary>
        public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, true);

        public static ValidatorString Description_Validator = new ValidatorString(2550, 1, null, false);

        public static ValidatorString AdditionalInfo_Validator = new ValidatorString(2550, 1, null, false);

        public static ValidatorArray Roles_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Checks Id, then Name, then Roles, and &amp;&amp; stops at the first false.
        /// </summary>
        public bool Validate()
        {
            return Id_Validator.Validate(Id)
                && Name_Validator.Validate(Name)
                && Roles_Validator.Validate(Roles);
        }
    }
}
