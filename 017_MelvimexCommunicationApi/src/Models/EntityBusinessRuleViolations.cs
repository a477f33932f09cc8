using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Models
{
#pragma warning disable // Disable all warnings

    /// <summary>
    /// EntityBusinessRuleViolations Model
    /// </summary>
    public partial class EntityBusinessRuleViolations
    {
        /// <summary>
        /// Property `violation`
        /// </summary>
        [JsonProperty("violation")]
        public string Violation { get; set; }

        /// <summary>
        /// Property `totalNumberOfMessagesSent`
        /// </summary>
        [JsonProperty("totalNumberOfMessagesSent")]
        public long TotalNumberOfMessagesSent { get; set; }

        /// <summary>
        /// Property `securedMessagesPercentage`
        /// </summary>
        [JsonProperty("securedMessagesPercentage")]
        public double SecuredMessagesPercentage { get; set; }
    }
}
