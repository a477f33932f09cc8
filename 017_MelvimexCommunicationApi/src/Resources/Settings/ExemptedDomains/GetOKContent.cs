using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Collections.Generic;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Settings.ExemptedDomains
{
    /// <summary>
    /// Body of a 200 reply, bound from the JSON "domains" array of plain strings.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("domains")]
        public ICollection<string> Domains { get; set; }

        /// <summary>
        /// Deserialising does not call this, so it runs only when code calls it directly.
        /// </summary>
        public bool Validate()
        {
            if (!Domains_Validator.Validate(Domains)) return false;
            return true;
        }

        public static ValidatorArray Domains_Validator = new ValidatorArray(null, null, false, true);

    }
}
