/*
 * Collects API-key, instance, profile and profile-setting contexts for a page-left event; only the
 * settings are a list, and Newtonsoft.Json binds every field by its JsonProperty key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melvimex.Analytics.Models.Com.Melvimex.Client
{
    public class ContextSynctoolPageLeft
    {
        [JsonProperty("api_key_context")]
        [Display(Name = "ApiKeyContext")]
        public ApiKeyContext ApiKeyContextClient;

        [Display(Name = "SynctoolInstanceContext")]
        [JsonProperty("synctool_instance_context")]
        public SynctoolInstanceContext SynctoolInstanceContextClient;

        [JsonProperty("synctool_profile_context")]
        [Display(Name = "SynctoolProfileContext")]
        public SynctoolProfileContext SynctoolProfileContextClient;

        /// <summary>
        /// Null when the key is absent, but an empty list for an empty JSON array.
        /// </summary>
        [Display(Name = "SynctoolProfileSettingContext")]
        [JsonProperty("synctool_profile_setting_context")]
        public List<SynctoolProfileSettingContext> SynctoolProfileSettingContextClient;
    }
}
