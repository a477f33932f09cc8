/*
 * Reads the aliases GET reply lazily: the first time Content is read, a 200 OK body is
 * deserialized as GetOKContent and cached, and any other status gives null.
 */
using System.Net;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases
{
    public class GetResponse : global::Melvimex.Communication.Api.Base.Response
    {
        public override global::Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                switch (StatusCode)
                {
                    case global::System.Net.HttpStatusCode.OK: 
                        // Blocks until the body is read; with ResponseHeadersRead this is where
                        // the stream is consumed, and read or JSON errors come out here.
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

        private global::Melvimex.Communication.Api.Base.ResponseContent _typedContent;
    }
}
