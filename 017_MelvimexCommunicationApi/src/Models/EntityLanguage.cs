/*
 * Holds a language code with its display label, and Validate checks the code against a two-letter
 * pattern and the label as a string.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityLanguage
    {
        [JsonProperty("code")]
        public string Code {get; set;}

        [JsonProperty("label")]
        public string Label {get; set;}

        /// <summary>
        /// The pattern "^[a-z]{2}$" accepts exactly two lowercase ASCII letters: "en" matches,
        /// while "EN", "e" and "eng" do not.
        /// </summary>
        public static ValidatorString Code_Validator = new ValidatorString(null, null, "^[a-z]{2}$", true);

        public static ValidatorString Label_Validator = new ValidatorString(null, null, null, true);

        public bool Validate()
        {
            return Code_Validator.Validate(Code)
                && Label_Validator.Validate(this.Label);
        }
    }
}
