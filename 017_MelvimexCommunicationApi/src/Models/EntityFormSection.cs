/*
 * Carries a form section to and from JSON as a "components" collection of EntityFormComponent and
 * a translated "title", and Validate checks both through shared static validators.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityFormSection
    {
        [JsonProperty("components")]
        public ICollection<EntityFormComponent> Components {get; set;}

        [JsonProperty("title")]
        public EntityTranslatedString Title {get; set;}

        public static ValidatorArray Components_Validator = new ValidatorArray(null, null, false, true);

        public static ValidatorBase Title_Validator = new ValidatorBase(true);

        public bool Validate()
        {
            // The components check runs first, and && skips the title check when it fails.
            return Components_Validator.Validate(Components)
                && Title_Validator.Validate(Title);
        }
    }
}
