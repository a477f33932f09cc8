/*
 * Turns the raw reply to the admin-role DELETE into a typed body on demand: the first time Content
 * is read, a 200 OK body is read as DeleteOKContent and kept, while any other status yields null.
 */
using System.Net;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.AdminRoles
{
    public class DeleteResponse : global::Melvimex.Communication.Api.Base.Response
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
                        // Blocks the calling thread until the body is read; errors from reading or
                        // deserializing come out here, on property access.
                        _typedContent = RawContent.ReadAsAsync<DeleteOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                // A null result is not cached, so for other statuses the switch runs again on each
                // access.
                return _typedContent;
            }
        }

        public virtual DeleteOKContent ContentOK
        {
            get
            {
                return Content as DeleteOKContent;
            }
        }

        private global::Melvimex.Communication.Api.Base.ResponseContent _typedContent;
    }
}
