using Newtonsoft.Json;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Models
{
#pragma warning disable // Disable all warnings

    /// <summary>
    /// EntityAccountOrInvite Model
    /// </summary>
    public partial class EntityAccountOrInvite
    {
        /// <summary>
        /// Property `accountId`
        /// </summary>
        [JsonProperty("accountId", NullValueHandling = NullValueHandling.Ignore)]
        public string AccountId { get; set; }

        /// <summary>
        /// Property `adminRoles`
        /// </summary>
        [JsonProperty("adminRoles", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<AdminRole> AdminRoles { get; set; }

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
        /// Property `inviteId`
        /// </summary>
        [JsonProperty("inviteId", NullValueHandling = NullValueHandling.Ignore)]
        public string InviteId { get; set; }

        /// <summary>
        /// Property `inviteStatus`
        /// </summary>
        [JsonProperty("inviteStatus", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Base.TolerantStringEnumConverter))]
        public EAccountInviteStatus? InviteStatus { get; set; }

        /// <summary>
        /// Property `isActive`
        /// </summary>
        [JsonProperty("isActive", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsActive { get; set; }

        /// <summary>
        /// Property `isAdmin`
        /// </summary>
        [JsonProperty("isAdmin", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsAdmin { get; set; }

        /// <summary>
        /// Property `organizationalUnitName`
        /// </summary>
        [JsonProperty("organizationalUnitName", NullValueHandling = NullValueHandling.Ignore)]
        public string OrganizationalUnitName { get; set; }
    }
}
