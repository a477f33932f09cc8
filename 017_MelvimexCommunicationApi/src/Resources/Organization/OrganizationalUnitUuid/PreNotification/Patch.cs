/*
 * Defines the PATCH body for the pre-notification settings and its empty response type.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

// ReSharper disable All

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PreNotification
{
    public class PatchRequestParameter
    {
        /// <summary>
        /// Enabled is a plain bool, so a new instance left unset is sent as {"enabled":false} and
        /// the field cannot be omitted.
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        public bool Validate()
        {
            return Enabled_Validator.Validate(Enabled);
        }


        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PreNotification
{
    public class PatchResponse : Response
    {
    }
}
