/*
 * Defines the JSON body for adding a pre-notification email, with body, subject and language, and
 * the empty response type used by PreNotificationResourceType.Post.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

// ReSharper disable All

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PreNotification
{
    public class PostRequestParameter
    {
        /// <summary>
        /// The body of the email
        /// </summary>
        [JsonProperty("body")]
        public string Body { get; set; }

        /// <summary>
        /// The subject of the email
        /// </summary>
        [JsonProperty("subject")]
        public string Subject { get; set; }

        /// <summary>
        /// The HTML language of the email
        /// </summary>
        [JsonProperty("language")]
        public string Language { get; set; }

        /// <summary>
        /// The checks run in order and stop at the first failure: body, then subject, then
        /// language.
        /// </summary>
        public bool Validate()
        {
            return Body_Validator.Validate(Body) &&
                Subject_Validator.Validate(Subject) &&
                Language_Validator.Validate(Language);
        }


        public static ValidatorString Body_Validator = new ValidatorString(null, null, null, true);
        /// <summary>
        /// Differs from the body validator only in the 255 passed as the first argument.
        /// </summary>
        public static ValidatorString Subject_Validator = new ValidatorString(255, null, null, true);
        /// <summary>
        /// The pattern accepts two or three lowercase letters such as "en" or "deu"; "EN" and
        /// "en-US" fail.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(null, null, @"^[a-z]{2,3}$", true);
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PreNotification
{
    public class PostResponse : Response
    {
    }
}
