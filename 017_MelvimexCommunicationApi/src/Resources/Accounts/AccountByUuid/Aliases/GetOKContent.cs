/*
 * Holds the items array from a 200 reply to the aliases GET, each element an EntityAlias, and
 * validates the collection as a whole with a static ValidatorArray.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases
{
    public class GetOKContent : global::Melvimex.Communication.Api.Base.ResponseContent
    {
        public static global::Melvimex.Communication.Api.Base.ValidatorArray Items_Validator = new global::Melvimex.Communication.Api.Base.ValidatorArray(
				default(int?),
				default(int?),
				false,
				true
		);

        [Newtonsoft.Json.JsonProperty("items")]
        public System.Collections.Generic.ICollection<global::Melvimex.Communication.Api.Models.EntityAlias> Items { get; set; }
        
        public bool Validate()
        {
            // The cast makes this call bind to ValidatorBase's Validate and not to any overload
            // declared on ValidatorArray.
            return ((global::Melvimex.Communication.Api.Base.ValidatorBase)Items_Validator).Validate(this.Items);
        }
    }
}
