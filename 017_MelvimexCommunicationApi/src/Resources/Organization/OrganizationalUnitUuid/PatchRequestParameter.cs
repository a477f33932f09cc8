/*
 * Carries the optional fields of an organizational-unit update; Patch serializes it as the request
 * body. Every property uses NullValueHandling.Ignore, so a property left null is omitted and only
 * assigned fields are sent. For example, setting only CurrentBranding to "blue" produces
 * {"currentBranding":"blue"}.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
{
    public class PatchRequestParameter
    {
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        /// Built with 255 as its first argument, the value Subject also gets in the
        /// pre-notification requests. All three validators here end with false, matching their
        /// optional, omitted-when-null properties.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Name_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, false);

        [JsonProperty("currentBranding", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrentBranding { get; set; }

        public static Melvimex.Communication.Api.Base.ValidatorString CurrentBranding_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, false);

        [JsonProperty("scimIdentifier", NullValueHandling = NullValueHandling.Ignore)]
        public string ScimIdentifier { get; set; }

        public static Melvimex.Communication.Api.Base.ValidatorString ScimIdentifier_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, false);

        public bool Validate()
        {
            return true;
        }
    }
} // Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
