/*
 * Holds the three single-object contexts of a page-view event, bound to snake_case JSON keys;
 * unlike the page-left shape, it carries no profile-setting list.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Melvimex.Analytics.Models.Com.Melvimex.Client
{
    public class ContextSynctoolPageView
    {
        [JsonProperty("api_key_context")]
        [Display(Name = "ApiKeyContext")]
        public ApiKeyContext ApiKeyContextClient;

        /// <summary>
        /// Left null when the payload omits this key.
        /// </summary>
        [Display(Name = "SynctoolInstanceContext")]
        [JsonProperty("synctool_instance_context")]
        public SynctoolInstanceContext SynctoolInstanceContextClient;

        [Display(Name = "SynctoolProfileContext")]
        [JsonProperty("synctool_profile_context")]
        public SynctoolProfileContext SynctoolProfileContextClient;
    }
}
