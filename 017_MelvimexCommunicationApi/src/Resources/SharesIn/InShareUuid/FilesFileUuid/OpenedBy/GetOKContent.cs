/*
 * JSON shape of the 200 reply listing who has and has not opened a file, read by the opened-by
 * GetResponse. Each participant list has a shared static validator. Validate checks five of the
 * lists in order and skips BccRecipients, and the response path never calls it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy
{
    public class GetOKContent: Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// Every list is null, not empty, when its field is absent from the JSON, so check for null
        /// before enumerating.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorArray BccRecipients_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
        [JsonProperty("bccRecipients", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Participant> BccRecipients{ get; set; }
        
        /// <summary>
        /// The validators are static and shared by all instances, so replacing one affects every
        /// reply.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorArray OpenedBy_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
        [JsonProperty("openedBy")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Participant> OpenedBy{ get; set; }
        
        /// <summary>
        /// QuotedBy holds ParticipantQuotes entries, unlike the other lists, which hold
        /// Participant.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorArray QuotedBy_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
        [JsonProperty("quotedBy")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.ParticipantQuotes> QuotedBy{ get; set; }
        
        public static Melvimex.Communication.Api.Base.ValidatorArray NotYetOpenedBy_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
        [JsonProperty("notYetOpenedBy")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Participant> NotYetOpenedBy{ get; set; }
        
        public static Melvimex.Communication.Api.Base.ValidatorArray HardBouncedBy_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
        [JsonProperty("hardBouncedBy")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Participant> HardBouncedBy{ get; set; }
        
        public static Melvimex.Communication.Api.Base.ValidatorArray SoftBouncedBy_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
        [JsonProperty("softBouncedBy")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Participant> SoftBouncedBy{ get; set; }

        /// <summary>
        /// Short-circuits on the first failing list and gives no indication of which list it was.
        /// </summary>
        public bool Validate()
        {
            return OpenedBy_Validator.Validate(OpenedBy) && QuotedBy_Validator.Validate(QuotedBy) && NotYetOpenedBy_Validator.Validate(NotYetOpenedBy) && HardBouncedBy_Validator.Validate(HardBouncedBy) && SoftBouncedBy_Validator.Validate(SoftBouncedBy);
        }
    }
}
