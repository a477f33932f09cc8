/*
 * Body for switching the pre-notification email on or off. Patch validates it only when the client
 * has an OnValidationError handler. Enabled is a plain bool, so an unset value is sent as false.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.PreNotification
{
    public class PatchRequestParameter
    {
        public static Melvimex.Communication.Api.Base.ValidatorBase Enabled_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        public bool Validate()
        {
            return Enabled_Validator.Validate(Enabled);
        }
    }
} // Melvimex.Communication.Api.Resources.Organization.PreNotification
