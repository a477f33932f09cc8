/*
 * Maps attachment metadata, an id and a name, from JSON and checks both strings with static
 * validators.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>Metadata of an attachment.</summary>
    public class CommonAttachment 
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        #region Validators
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString Name_Validator = new ValidatorString(null, null, null, true);
        public bool Validate()
        {
            // Short-circuits: Name_Validator runs only when Id_Validator accepts Id.
            return Id_Validator.Validate(Id) && Name_Validator.Validate(Name);
        }
        #endregion
    }
}
#pragma warning restore 1591
