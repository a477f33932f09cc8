/*
 * Body that replaces the pre-notification email content for one language. Post serializes it as
 * JSON. Validate passes only when all three validators accept body, subject and language, checked
 * in that order. Each validator ends with true, and none of the properties omits nulls, so all
 * three keys are always sent.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.PreNotification
{
    public class PostRequestParameter
    {
        public static Melvimex.Communication.Api.Base.ValidatorString Body_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);

        public static Melvimex.Communication.Api.Base.ValidatorString Subject_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, true);

        /// <summary>
        /// The pattern accepts two or three lowercase letters. "en" and "deu" pass; "EN", "e" and
        /// "en-US" do not.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Language_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, @"^[a-z]{2,3}$", true);

        [JsonProperty("body")]
        public string Body { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        /// <summary>
        /// ISO-639-1
        /// </summary>
        [JsonProperty("language")]
        public string Language { get; set; }

        public bool Validate()
        {
            return Body_Validator.Validate(Body) && Subject_Validator.Validate(Subject) && Language_Validator.Validate(Language);
        }
    }
} // Melvimex.Communication.Api.Resources.Organization.PreNotification
