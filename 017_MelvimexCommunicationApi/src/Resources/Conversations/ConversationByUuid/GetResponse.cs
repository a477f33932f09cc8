/*
 * Maps the JSON body of a successful conversation lookup onto GetOKContent and exposes it through
 * GetResponse. GetResponse holds the raw status and content it was given. The first read of
 * Content for a 200 status deserializes the body and caches it, and ContentOK narrows that result
 * to the typed model. GetOKContent keeps one static validator per property, and its Validate
 * method combines a subset of them.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid
{
    ///<summary>
    /// Conversation information
    ///</summary>
    public class GetOKContent: ResponseContent
    {
        [JsonProperty("conversationStarterUuid", NullValueHandling = NullValueHandling.Ignore)]
        public string ConversationStarterUuid { get; set; }
        [JsonProperty("counters")]
        public ConversationCounters Counters { get; set; }
        [JsonProperty("created")]
        public DateTimeOffset Created { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("labels")]
        public ICollection<string> Labels { get; set; }
        [JsonProperty("lastMessage")]
        public DateTimeOffset LastMessage { get; set; }
        [JsonProperty("participants")]
        public ICollection<ConversationParticipant> Participants { get; set; }
        [JsonProperty("readMarker")]
        public DateTimeOffset ReadMarker { get; set; }
        [JsonProperty("share")]
        public string Share { get; set; }
        [JsonProperty("specialId", NullValueHandling = NullValueHandling.Ignore)]
        public string SpecialId { get; set; }
        [JsonProperty("subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { get; set; }
        public static ValidatorString ConversationStarterUuid_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorBase Counters_Validator = new ValidatorBase(true);
        public static ValidatorBase Created_Validator = new ValidatorBase(true);
        public static ValidatorString Id_Validator = new ValidatorString(default, default, default, true);
        public static ValidatorArray Labels_Validator = new ValidatorArray(default, default, false, true);
        public static ValidatorBase LastMessage_Validator = new ValidatorBase(true);
        public static ValidatorArray Participants_Validator = new ValidatorArray(default, default, false, true);
        public static ValidatorBase ReadMarker_Validator = new ValidatorBase(true);
        public static ValidatorString Share_Validator = new ValidatorString(default, default, default, true);
        public static ValidatorString SpecialId_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString Subject_Validator = new ValidatorString(255, 0, default, false);
        
        public bool Validate()
        {
            // The && chain stops at the first failing property. ConversationStarterUuid, SpecialId
            // and Subject have validators declared above, but they are not part of this result.
            return Counters_Validator.Validate(this.Counters)
            && Created_Validator.Validate(this.Created)
            && Id_Validator.Validate(this.Id)
            && Labels_Validator.Validate(this.Labels)
            && LastMessage_Validator.Validate(this.LastMessage)
            && Participants_Validator.Validate(this.Participants)
            && ReadMarker_Validator.Validate(this.ReadMarker)
            && Share_Validator.Validate(this.Share);
        }
    }

    public class GetResponse : Response
    {

        /// <summary>
        /// Cache for the parsed body. It stays null for any status other than OK, so reads for
        /// those statuses return null every time.
        /// </summary>
        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                // Once a non-null object is cached, later reads skip the switch and never touch
                // RawContent again.
                if(_typedContent != null)
                    return _typedContent;

                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks synchronously on the asynchronous read. ConfigureAwait(false)
                        // keeps the continuation off any captured context, which lowers the chance
                        // of a deadlock when this getter runs on a UI or request thread.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Null when the status is not OK, because Content then returns null and the as cast passes
        /// that through.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }

    }
}
