/*
 * Reads the reply of the opened-by query. A 200 body is parsed once into GetOKContent and cached,
 * while other statuses leave the content null. GetOKContent maps six JSON arrays onto collections
 * of participant model types. Static array validators sit beside the collections and back a
 * Validate method the caller can run on the parsed data.
 */
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Web;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.OpenedBy
{
    public class GetResponse : Response
    {
        public override ResponseContent Content
        {
		    get
		    {
		        if (_typedContent != null)
		        {
		            return _typedContent;
		        }
		        switch (StatusCode)
		        {
			        case HttpStatusCode.OK:                
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
		            default:
		            break;
                }

		        return _typedContent;
            }
        }

		/// <summary>
		/// This is null whenever the status is not 200, since Content then holds nothing to cast.
		/// </summary>
		public virtual GetOKContent ContentOK => Content as GetOKContent;

        private ResponseContent _typedContent;
    }

	public class GetOKContent : ResponseContent
	{
		/// <summary>
		/// Property-level Include makes serialization write a JSON null for a missing collection,
		/// even when the serializer's settings ignore nulls.
		/// </summary>
		[JsonProperty("bccRecipients", NullValueHandling = NullValueHandling.Include)]
		public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Participant> BccRecipients { get; set; }
		
		[JsonProperty("openedBy")]
		public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Participant> OpenedBy { get; set; }
		
		[JsonProperty("quotedBy")]
		public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.ParticipantQuotes> QuotedBy { get; set; }
		
		[JsonProperty("notYetOpenedBy")]
		public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Participant> NotYetOpenedBy { get; set; }
		
		[JsonProperty("hardBouncedBy")]
		public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Participant> HardBouncedBy { get; set; }
		
		[JsonProperty("softBouncedBy")]
		public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Participant> SoftBouncedBy { get; set; }
		
		public static ValidatorArray BccRecipients_Validator = new ValidatorArray(null, null, false, false);
		public static ValidatorArray OpenedBy_Validator = new ValidatorArray(null, null, false, true);
		public static ValidatorArray QuotedBy_Validator = new ValidatorArray(null, null, false, true);
		public static ValidatorArray NotYetOpenedBy_Validator = new ValidatorArray(null, null, false, true);
		public static ValidatorArray HardBouncedBy_Validator = new ValidatorArray(null, null, false, true);
		public static ValidatorArray SoftBouncedBy_Validator = new ValidatorArray(null, null, false, true);


        /// <summary>
        /// Chains validators with &amp;&amp;, so evaluation stops at the first collection that
        /// fails. The result is true only if every checked collection passes.
        /// </summary>
        public bool Validate()
        {
        return
            OpenedBy_Validator.Validate(this.OpenedBy)&&
            QuotedBy_Validator.Validate(QuotedBy)&&
            NotYetOpenedBy_Validator.Validate(NotYetOpenedBy)&&
            HardBouncedBy_Validator.Validate(HardBouncedBy)&&
            SoftBouncedBy_Validator.Validate(SoftBouncedBy)
            ;
        }
    }
    

}
