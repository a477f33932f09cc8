/*
 * JSON body for POST delegations/delegates, holding one email. If OnValidationError is set, Post
 * runs Validate, reports a failure to the handler, and still sends the body.
 */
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
    public class PostRequestParameter
    {

        /// <summary>
        /// [Maximum length = 255]
        /// Email address of the user for whom permissions are to be granted.
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }
        /// <summary>
        /// The pattern takes a dot-separated local part of letters, digits or listed symbols, then
        /// @, then two or more dot-joined labels of letters, digits or hyphens.
        /// </summary>
        public static ValidatorString Email_Validator = new ValidatorString(255,null,@"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
        
        public bool Validate()
        {
            var valid = true;
            valid = valid && Email_Validator.Validate(this.Email);
            return valid;
        }
    }
}
