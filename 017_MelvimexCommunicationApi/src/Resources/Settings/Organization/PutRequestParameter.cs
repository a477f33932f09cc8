/*
 * Body for the organization-settings PUT, serialized with its collection under "settings". Put
 * calls Validate, which checks that collection against the shared static validator, only when the
 * client has a validation handler.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Collections.Generic;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Settings.Organization
{
    public class PutRequestParameter
    {
        [JsonProperty("settings")]
        public ICollection<EntitySetting> Settings { get; set; }

        public bool Validate()
        {
            if (!Settings_Validator.Validate(Settings)) return false;
            return true;
        }

        public static ValidatorArray Settings_Validator = new ValidatorArray(null, null, false, true);

    }
}
