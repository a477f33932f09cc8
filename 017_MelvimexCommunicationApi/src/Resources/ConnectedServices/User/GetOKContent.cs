/*
 * Typed body of a 200 reply to the user connected-services list: an items array of
 * ConnectedServiceEntity with a static validator that Validate applies.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.ConnectedServices.User
{
    public class GetOKContent : ResponseContent
    {
        
        [JsonProperty("items")]
        public ICollection<ConnectedServiceEntity> Items { get; set; }
        /// <summary>
        /// Static, so all instances share this one validator.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

        public bool Validate()
        {
            var success = true;
            success = success && Items_Validator.Validate(Items);
            return success;
        }
    }
}
