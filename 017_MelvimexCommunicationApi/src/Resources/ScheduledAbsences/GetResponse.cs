/*
 * Turns the raw reply to the scheduled-absences list call into typed content on demand. Only a 200
 * OK body is parsed, as the list content type, and that result is kept for later reads.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.ScheduledAbsences
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content {
            get {  
                // The cache is filled only by a non-null parse, so a non-OK reply yields null on
                // every read and ContentOK yields null too.
                if (_typedContent != null) { return _typedContent; }
                switch ((int) StatusCode)
                {
                    case (int) HttpStatusCode.OK:
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent; 
            } 
        }

        public virtual GetOKContent ContentOK
        {
            get { return Content as GetOKContent; }
        }

        
    }
    
}
