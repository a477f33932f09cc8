/*
 * Turns the raw reply to a read of one scheduled absence into typed content on demand. Only a 200
 * OK body is parsed, as the single-item content type, and the result is kept for later reads.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.ScheduledAbsences.ScheduledAbsenceUuid
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content {
            get {  
                // The cache is filled only by a non-null parse, so a non-OK reply re-runs the
                // switch and returns null each time.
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
            // as yields null both for a non-OK reply and when Content is null.
            get { return Content as GetOKContent; }
        }

        
    }
    
}
