/*
 * Parses a 200 reply from the logs download call into GetOKContent, which holds a token string and
 * its expiration time, and caches the result; other statuses give null. GetOKContent carries
 * static validators, and Validate passes only when both the token and the expiration time pass
 * theirs.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Web;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs.Download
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

		public virtual GetOKContent ContentOK => Content as GetOKContent;

        private ResponseContent _typedContent;
    }

	public class GetOKContent : ResponseContent
	{
		[JsonProperty("token")]
		public System.String Token { get; set; }
		
		[JsonProperty("expirationTime")]
		public System.DateTimeOffset ExpirationTime { get; set; }
		
		/// <summary>
		/// The pattern accepts one of two forms. The first is three dot-separated runs of letters,
		/// digits, -, _ or +, with the first run starting eyJ. The second is Z followed by three
		/// dot-separated digit groups and a final run that also allows /.
		/// </summary>
		public static ValidatorString Token_Validator = new ValidatorString(null, null, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", true);
		public static ValidatorBase ExpirationTime_Validator = new ValidatorBase(true);


        public bool Validate()
        {
        return
            Token_Validator.Validate(Token)&&
            ExpirationTime_Validator.Validate(ExpirationTime)
            ;
        }
    }
    

}
