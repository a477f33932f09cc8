/*
 * Holds a pre-notification e-mail with a body, a subject and a language code, and Validate checks
 * all three.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityPreNotificationEmail
    {
        [JsonProperty("body")]
        public string Body {get; set;}

        [JsonProperty("subject")]
        public string Subject {get; set;}

        [JsonProperty("language")]
        public string Language {get; set;}

        public static ValidatorString Body_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString Subject_Validator = new ValidatorString(255, null, null, true);

        /// <summary>
        /// Accepts two or three lowercase ASCII letters: "de" and "deu" match, while "d", "DE" and
        /// "de-at" do not. EntityLanguage allows exactly two.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(null, null, "^[a-z]{2,3}$", true);

        public bool Validate()
        {
            return Body_Validator.Validate(Body)
                && Subject_Validator.Validate(Subject)
                && Language_Validator.Validate(Language);
        }
    }
}
