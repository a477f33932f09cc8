/*
 * Models the JSON body of a successful organization-settings read, mapping the "settings" array to
 * Settings; Validate reports whether that collection passes the static Settings_Validator, which
 * every instance shares.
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
    public class GetOKContent : ResponseContent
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
