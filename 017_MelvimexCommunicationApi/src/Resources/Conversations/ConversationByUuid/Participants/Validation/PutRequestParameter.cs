/*
 * Body for the recipient validation PUT: the recipients to check and an optional token. The token
 * is dropped from the JSON when null.
 */
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Validation
{
    public class PutRequestParameter
    {
        [JsonProperty("downloadGrantToken", NullValueHandling = NullValueHandling.Ignore)]
        public string DownloadGrantToken { get; set; }
        [JsonProperty("items")]
        public ICollection<Recipient> Items { get; set; }
        public static ValidatorString DownloadGrantToken_Validator = new ValidatorString(default, default, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", false);
        public static ValidatorArray Items_Validator = new ValidatorArray(default, 0, true, true);
        
        public bool Validate()
        {
            // Only Items is checked. The DownloadGrantToken validator is not part of this result.
            return Items_Validator.Validate(this.Items);
        }
    }
}
