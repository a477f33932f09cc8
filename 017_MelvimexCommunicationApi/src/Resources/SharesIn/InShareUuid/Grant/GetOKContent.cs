/*
 * JSON shape of a 200 grant reply: a token plus an optional list of access-right strings. Validate
 * checks only Token, so AccessRights is never validated.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant
{
    public class GetOKContent: Melvimex.Communication.Api.Base.ResponseContent
    {
        public static Melvimex.Communication.Api.Base.ValidatorArray AccessRights_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
        /// <summary>
        /// Null rather than empty when the field is missing.
        /// </summary>
        [JsonProperty("accessRights", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<string> AccessRights{ get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorString Token_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
        [JsonProperty("token")]
        public string Token{ get; set; }

        public bool Validate()
        {
            return Token_Validator.Validate(Token);
        }
    }
}
