/*
 * Body of the email-footers POST, holding footer text and a language code. If the client has a
 * validation-error handler and Validate fails, that handler is called, but the request is still
 * serialized and sent.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.EmailFooters
{
    public class PostRequestParameter
    {
        /// <summary>
        /// Gets or Sets Content
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "content")]
        public string Content { get; set; }


        /// <summary>
        /// Gets or Sets Language
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "language")]
        public string Language { get; set; }


        /// <summary>
        /// This validator has no pattern, unlike the Language one.
        /// </summary>
        public static ValidatorString Content_Validator = new ValidatorString(null, null, null, true);
        /// <summary>
        /// Accepts exactly two or three lowercase letters. For example, "en" and "deu" pass, while
        /// "EN" and "en-US" fail.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(null, null, @"^[a-z]{2,3}$", true);
    
    
        public bool Validate()
        {    
            // Language is checked only if Content passes, because of the short-circuit.
            return  Content_Validator.Validate(Content)
                && Language_Validator.Validate(Language);
        }
    }
}
