/*
 * Body for changing a conversation's archive flag, labels, read marker and trash flag. Every
 * property is nullable and omitted from the JSON when null, so only the fields that were set are
 * sent.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid
{
    public class PatchRequestParameter
    {
        [JsonProperty("archive", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Archive { get; set; }
        [JsonProperty("labels", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> Labels { get; set; }
        [JsonProperty("readMarker", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ReadMarker { get; set; }
        [JsonProperty("trash", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Trash { get; set; }
        public static ValidatorBase Archive_Validator = new ValidatorBase(false);
        public static ValidatorArray Labels_Validator = new ValidatorArray(default, default, false, false);
        public static ValidatorBase ReadMarker_Validator = new ValidatorBase(false);
        public static ValidatorBase Trash_Validator = new ValidatorBase(false);
        
        public bool Validate()
        {
            // Returns true for any field values, so the four validators above are not consulted
            // here.
            return true;
        }
    }
}
