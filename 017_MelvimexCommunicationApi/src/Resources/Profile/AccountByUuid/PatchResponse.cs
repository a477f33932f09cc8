/*
 * Turns the raw reply of a profile PATCH into a typed body. A 200 status is parsed into
 * PatchOKContent on the first read of Content and cached; other statuses give null, which
 * ContentOK passes through.
 */
namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid
{
    using System.Threading.Tasks;
    using System.Net.Http;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;
public class PatchResponse : Response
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
                    // The call waits synchronously on ReadAsAsync, blocking the calling thread. A
                    // null result is never cached, so for other statuses every read runs the
                    // switch again.
                    _typedContent = RawContent.ReadAsAsync<PatchOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                }
                return _typedContent;
            }
        }

        public virtual PatchOKContent ContentOK
        {
            get
            {
                return Content as PatchOKContent;
            }
        }
}
}
