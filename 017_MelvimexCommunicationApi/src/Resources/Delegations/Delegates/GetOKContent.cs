/*
 * Typed body of a 200 reply to GET delegations/delegates: a JSON "items" list of delegation
 * profiles, checked by Validate.
 */
using System.Collections.Generic;
using System.Web;
using System.Net.Http;
using System.Net.Http.Formatting;
using Newtonsoft.Json;
using Melvimex;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Delegations.Delegates
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("items")]
        public ICollection<Melvimex.Communication.Api.Models.DelegationProfileResponse> Items { get; set; }    
        /// <summary>
        /// Static, so one validator instance is shared by every GetOKContent object.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null,null, false, true);
        
        public bool Validate()
        {
            var valid = true;
            valid = valid && Items_Validator.Validate(this.Items);
            return valid;
        }
    }
}
