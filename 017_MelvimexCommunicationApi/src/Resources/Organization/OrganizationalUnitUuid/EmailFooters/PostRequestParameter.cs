/*
 * Request body for creating a footer, serialized as "content" and "language". Validate checks each
 * field with its static string validator and returns false at the first one rejected.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.EmailFooters
{
    public class PostRequestParameter
    {
        [JsonProperty("content")]
        public string Content { get; set; }
        /// <summary>
        /// ISO 639-2 or 639-3
        /// </summary>
        [JsonProperty("language")]
        public string Language { get; set; }

        public bool Validate()
        {
            if (! Content_Validator.Validate(Content)) return false;
            if (! Language_Validator.Validate(Language)) return false;

            return true;
        }

        
             public static Base.ValidatorString Content_Validator
             = new Base.ValidatorString(null, null, null, true );
        
        
             /// <summary>
             /// The pattern matches exactly two or three lowercase letters: "en" and "deu" match,
             /// while "EN" and "e" do not.
             /// </summary>
             public static Base.ValidatorString Language_Validator
             = new Base.ValidatorString(null, null, "^[a-z]{2,3}$", true );
        
    }
}
