/*
 * Request body serialized to JSON for the domain-ownership POST, carrying the domain to claim and
 * the email alias type. Before the body is sent, Validate is called if the client has a
 * validation-error handler. A failure only triggers that handler.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.DomainOwnership
{
    public class PostRequestParameter
    {
        /// <summary>
        /// Gets or Sets Domain
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "domain")]
        public string Domain { get; set; }


        /// <summary>
        /// Gets or Sets EmailAlias
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "emailAlias")]
        [Newtonsoft.Json.JsonConverter(typeof(TolerantStringEnumConverter))]
        public EDomainVerificationEmailAliasType EmailAlias { get; set; }

        /// <summary>
        /// The pattern needs at least one dot, because the final group starts with a literal dot.
        /// For example, "example.com" matches, with "example" as the first label and ".com" as the
        /// closing part, but "localhost" fails. Its character classes hold only lowercase letters.
        /// </summary>
        public static ValidatorString Domain_Validator = new ValidatorString(null, null, @"^((xn--)?[a-z0-9][a-z0-9-_]{0,61}[a-z0-9]{0,1})(\.(xn--)?[a-z0-9][a-z0-9-_]{0,61}[a-z0-9]{0,1})*(\.(xn--)?([a-z0-9\-]{1,61}|[a-z0-9-]{1,30}\.[a-z]{2,}))$", true);
        public static ValidatorBase EmailAlias_Validator = new ValidatorBase(true);
    
    
        public bool Validate()
        {    
            // The && short-circuits, so EmailAlias is not checked once Domain fails.
            return  Domain_Validator.Validate(Domain)
                && EmailAlias_Validator.Validate(EmailAlias);
        }
    }
}
