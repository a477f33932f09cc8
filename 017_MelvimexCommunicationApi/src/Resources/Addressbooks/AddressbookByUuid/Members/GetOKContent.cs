/*
 * Body of the member list GET: items maps to a collection of AddressBookMember, null when the JSON
 * omits it, and Validate delegates to one shared array validator.
 */
using System.Collections.Generic;
using System.Net.Http;

using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Members
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("items")]
        public ICollection<AddressBookMember> Items { get; set; }

        public bool Validate()
        {
            return ((ValidatorBase)Items_Validator).Validate(Items);
        }

        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);
    }
}
