/*
 * Body of the footer-preview POST. It has the same content and language fields and the same
 * validators as the footer POST body, but it is a separate type so the preview call can serialize
 * it under its own type.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.EmailFooters.Preview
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


        public static ValidatorString Content_Validator = new ValidatorString(null, null, null, true);
        /// <summary>
        /// Two or three lowercase letters only. For example, "fr" passes, but "fr-CA" fails at the
        /// hyphen.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(null, null, @"^[a-z]{2,3}$", true);
    
    
        public bool Validate()
        {    
            // Content is validated first, and Language is skipped when Content fails.
            return  Content_Validator.Validate(Content)
                && Language_Validator.Validate(Language);
        }
    }
}
