/*
 * Models the 200 body of a message's log query: request data, message details and an event list,
 * each read from its JSON key. Validate runs the three static validators in property order and
 * returns false at the first rejection, so later checks are skipped.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs
{
    /// <summary>
    /// Status: 200
    /// </summary>
    public class GetOKContent : ResponseContent
    {
		[JsonProperty("requestData")]
		public ConversationAuditData RequestData { get; set; }
		[JsonProperty("messageDetails")]
		public ConversationLogMessageData MessageDetails { get; set; }
		[JsonProperty("eventList")]
		public ICollection<ConversationLogEvents> EventList { get; set; }

	    public bool Validate()
		{

		    if (RequestData_Validator.Validate(RequestData) == false) return false;
		    if (MessageDetails_Validator.Validate(MessageDetails) == false) return false;
		    if (EventList_Validator.Validate(EventList) == false) return false;
		    return true;
		}

		#region static validators
		/// <summary>
		/// Static, so one validator per property is shared by all instances.
		/// </summary>
		public static ValidatorBase RequestData_Validator = new ValidatorBase(true);
		    public static ValidatorBase MessageDetails_Validator = new ValidatorBase(true);
		    public static ValidatorArray EventList_Validator = new ValidatorArray(null, null, false, true);
		    #endregion
    }
} // end namespace
