namespace Melvimex.Communication.Api.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// A participant and the messages of theirs that quote a message.
    /// </summary>
    public class ParticipantQuotes
    {
        [JsonProperty("participant")]
        public Participant Participant { get; set; }

        [JsonProperty("count")]
        public long Count { get; set; }
    }
}
