/*
 * Turns the raw reply of a profile GET into a typed body. A 200 status is parsed into GetOKContent
 * on the first read of Content and cached; any other status gives null, and ContentOK casts the
 * same value.
 */
namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid
{
    using System.Threading.Tasks;
    using System.Net.Http;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;
public class GetResponse : Response
    {
        private ResponseContent _typedContent = null;
        public override ResponseContent Content 
        {
            get
            {
                if (_typedContent != null)
                    return _typedContent;
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                    // The call blocks on ReadAsAsync, so the first read waits for the whole body
                    // on the calling thread. A null result is not cached, so each later read
                    // repeats the switch.
                    _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK
        {
            get
            {
                return Content as GetOKContent;
            }
        }
}
}
