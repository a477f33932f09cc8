/*
 * Models the JSON body of a successful sessions read, where the "items" array maps to Items, and
 * Validate reports whether that collection passes the shared Items_Validator.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Collections.Generic;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Sessions
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("items")]
        public ICollection<EntitySession> Items { get; set; }

        public bool Validate()
        {
            if (!Items_Validator.Validate(Items)) return false;
            return true;
        }

        /// <summary>
        /// Static, so one validator object serves every GetOKContent.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

    }
}
