/*
 * Defines the JSON body for setting a message's scheduled expiration and the reply type for that
 * PUT. PutRequestParameter carries an action, an optional absolute time and an optional duration
 * string, with static validators beside them. PutResponse parses a 200 body once into PutOKContent
 * and leaves other statuses null.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Web;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.ScheduledExpiration
{
    public class PutRequestParameter
    {
        [JsonProperty("action")]
        [JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EMessageExpirationAction Action { get; set; }
        
        /// <summary>
        /// Include writes expiresAt as null when unset rather than leaving it out of the body;
        /// expiresIn is handled the same way.
        /// </summary>
        [JsonProperty("expiresAt", NullValueHandling = NullValueHandling.Include)]
        public DateTimeOffset? ExpiresAt { get; set; }
        
        [JsonProperty("expiresIn", NullValueHandling = NullValueHandling.Include)]
        public string ExpiresIn { get; set; }
        
        public static ValidatorBase Action_Validator = new ValidatorBase(true);
        public static ValidatorBase ExpiresAt_Validator = new ValidatorBase(false);
        /// <summary>
        /// The pattern follows ISO 8601 durations: P, then optional year, month, week and day
        /// parts, and after T optional hour, minute and second parts, each possibly negative or
        /// fractional. The (?!$) rejects a bare P, so "P1DT2H" matches and "P" does not.
        /// </summary>
        public static ValidatorString ExpiresIn_Validator = new ValidatorString(null, null, "^P(?!$)(-?(\\d+[,.])?\\d+Y)?(-?(\\d+[,.])?\\d+M)?(-?(\\d+[,.])?\\d+W)?(-?(\\d+[,.])?\\d+D)?(T(?=\\d)(-?(\\d+[,.])?\\d+H)?(-?(\\d+[,.])?\\d+M)?(-?(\\d+[,.])?\\d+S)?)?$", false);


        public bool Validate()
        {
        return
            Action_Validator.Validate(Action)
            ;
        }
    }
    

    public class PutResponse : Response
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
                        _typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
		            default:
		            break;
                }

		        return _typedContent;
            }
        }

		public virtual PutOKContent ContentOK => Content as PutOKContent;

        private ResponseContent _typedContent;
    }


}
