/*
 * Mirrors the page-left shape field for field and key for key, here for a profile-saved event, so
 * both classes accept the same JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melvimex.Analytics.Models.Com.Melvimex.Client
{
    public class ContextSynctoolProfileSaved
    {
        /// <summary>
        /// Display attributes give DataAnnotations-aware code a name without the Client suffix.
        /// </summary>
        [Display(Name = "ApiKeyContext")]
        [JsonProperty("api_key_context")]
        public ApiKeyContext ApiKeyContextClient;

        [Display(Name = "SynctoolInstanceContext")]
        [JsonProperty("synctool_instance_context")]
        public SynctoolInstanceContext SynctoolInstanceContextClient;

        [JsonProperty("synctool_profile_context")]
        [Display(Name = "SynctoolProfileContext")]
        public SynctoolProfileContext SynctoolProfileContextClient;

        /// <summary>
        /// The only list field; the element order of the JSON array is kept.
        /// </summary>
        [JsonProperty("synctool_profile_setting_context")]
        [Display(Name = "SynctoolProfileSettingContext")]
        public List<SynctoolProfileSettingContext> SynctoolProfileSettingContextClient;
    }
}
