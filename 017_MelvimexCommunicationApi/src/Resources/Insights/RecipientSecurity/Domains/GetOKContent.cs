/*
 * Holds the body of a successful top-domains response: a JSON data array of
 * EntityTopRecipientDomains, validated by one static ValidatorArray shared by all instances.
 */
namespace Melvimex.Communication.Api.Resources.Insights.RecipientSecurity.Domains
{
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Web;

    public class GetOKContent : ResponseContent
    {
        [JsonProperty("data")]
        public ICollection<EntityTopRecipientDomains> Data { get; set; }
        public static ValidatorArray Data_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Validate object based on the properties in the model
        /// </summary>
        public bool Validate()
        {
            // Delegates to Data_Validator only. The validator receives null if the reply had no
            // data field.
            return
                Data_Validator.Validate(this.Data)
            ;
        }
    }
}
