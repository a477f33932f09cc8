/*
 * Serializes a conversation's state as JSON. It has strings identifying the incoming message and
 * boolean reply, forward and quote flags, some paired with an "Original" counterpart. It also
 * carries a server id, a subject and a list of quoted message indexes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Melvimex.Preferences
{
    public class MelvimexConversationModulePreferences : MelvimexPreferencesBase
    {
        [JsonProperty("inc_ent")]
        public string IncomingEntryId { get; set; }

        [JsonProperty("inc_date")]
        public string IncomingIdReceiveDate { get; set; }

        [JsonProperty("inc_rec")]
        public string IncomingIdReceiver { get; set; }

        [JsonProperty("inc_sub")]
        public string IncomingIdSubject { get; set; }

        /// <summary>
        /// Unlike the string identifiers above, this is a long, so it stays 0 rather than null when
        /// "inc_msgid" is absent from the JSON.
        /// </summary>
        [JsonProperty("inc_msgid")]
        public long IncomingMessageIndex { get; set; }

        [JsonProperty("isfwa")]
        public bool IsForwardAll { get; set; }

        [JsonProperty("isForwardAllOriginal")]
        public bool IsForwardAllOriginalValue { get; set; }

        [JsonProperty("isfwsi")]
        public bool IsForwardSingle { get; set; }

        [JsonProperty("isForwardSingleOriginal")]
        public bool IsForwardSingleOriginalValue { get; set; }

        [JsonProperty("isqw")]
        public bool IsQuote { get; set; }

        [JsonProperty("isreply")]
        public bool IsReply { get; set; }

        [JsonProperty("isReplyAllOriginal")]
        public bool IsReplyAllOriginalValue { get; set; }

        [JsonProperty("isReplyToSenderOriginal")]
        public bool IsReplyToSenderOriginalValue { get; set; }

        [JsonProperty("serv")]
        public string OnServerID { get; set; }

        /// <summary>
        /// No constructor creates this list, so it stays null unless the JSON supplies
        /// "quote_msgid" or a caller assigns it, and readers must allow for null.
        /// </summary>
        [JsonProperty("quote_msgid")]
        public List<long> QuotedMessageIds { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }
    }
}
