/*
 * Typed body of a 200 autocomplete reply: an items array of AutoCompleteResultsResponse entries,
 * validated by a static ValidatorArray.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Contacts.Autocomplete
{
    public class GetOKContent : ResponseContent
    {
        
        [JsonProperty("items")]
        public ICollection<AutoCompleteResultsResponse> Items { get; set; }
        /// <summary>
        /// One shared instance serves all objects of this class.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// The result is simply that of the single items validator.
        /// </summary>
        public bool Validate()
        {
            var success = true;
            success = success && Items_Validator.Validate(Items);
            return success;
        }
    }
}
