using Newtonsoft.Json;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Models
{
#pragma warning disable // Disable all warnings

    /// <summary>
    /// EntityAccount Model
    /// </summary>
    public partial class EntityAccount
    {
        /// <summary>
        /// Property `active`
        /// </summary>
        [JsonProperty("active")]
        public bool Active { get; set; }

        /// <summary>
        /// Property `email`
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Property `fullName`
        /// </summary>
        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }

        /// <summary>
        /// Property `functions`
        /// </summary>
        [JsonProperty("functions", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<FunctionEntity> Functions { get; set; }

        /// <summary>
        /// Property `id`
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Property `organizationalUnitName`
        /// </summary>
        [JsonProperty("organizationalUnitName", NullValueHandling = NullValueHandling.Ignore)]
        public string OrganizationalUnitName { get; set; }

        /// <summary>
        /// Property `adminRoles`
        /// </summary>
        [JsonProperty("adminRoles", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<AdminRole> AdminRoles { get; set; }
    }
}
