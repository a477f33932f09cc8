/*
 * Reads the delegates GET reply lazily: the first time Content is read, a 200 OK body is
 * deserialized as this namespace's GetOKContent and kept; other statuses give null, which is not
 * cached.
 */
using System.Net;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Delegates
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
                        // Blocks the caller until the body is read; deserialization errors come
                        // out on this property access.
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
                // Null for any status other than 200 OK.
                return Content as GetOKContent;
            }
        }

        private global::Melvimex.Communication.Api.Base.ResponseContent _typedContent;
    }
}
