/*
 * Holds the body of a 409 reply to the alias POST: the account id, an alias error value and the
 * email address. Validate checks the three fields in that order with static validators and stops
 * at the first failure.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases
{
    public class PostConflictContent : global::Melvimex.Communication.Api.Base.ResponseContent
    {
        public static global::Melvimex.Communication.Api.Base.ValidatorString AccountId_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(
            default(int?),
            default(int?),
            null,
            true
        );
        /// <summary>
        /// AliasError is an enum, a value type, so this validator gets a boxed value that is never
        /// null.
        /// </summary>
        public static global::Melvimex.Communication.Api.Base.ValidatorBase AliasError_Validator = new global::Melvimex.Communication.Api.Base.ValidatorBase(
				true
		);
        /// <summary>
        /// Built with 255 and a pattern string, while the account id validator gets two unset
        /// values and null; the POST request and OK types use these same arguments.
        /// </summary>
        public static global::Melvimex.Communication.Api.Base.ValidatorString EmailAddress_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(
            255,
            default(int?),
            "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$",
            true
        );

        [Newtonsoft.Json.JsonProperty("accountId")]
        public string AccountId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("aliasError")]
        [JsonConverter(typeof(Base.TolerantStringEnumConverter))]
        public EAccountAliasError AliasError { get; set; }
        
        [Newtonsoft.Json.JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }
        
        public bool Validate()
        {
            return AccountId_Validator.Validate(this.AccountId)
                && AliasError_Validator.Validate(this.AliasError)
                && EmailAddress_Validator.Validate(this.EmailAddress);
        }
    }
}
