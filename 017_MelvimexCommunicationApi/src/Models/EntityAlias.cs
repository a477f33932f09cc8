using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Models
{
#pragma warning disable // Disable all warnings

    /// <summary>
    /// EntityAlias Model
    /// </summary>
    public partial class EntityAlias
    {
        /// <summary>
        /// Property `emailAddress`
        /// </summary>
        [JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }
    }
}
