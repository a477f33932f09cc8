/*
 * Turns this resource's HTTP response into a typed body lazily. The first read of Content for a
 * 200 OK deserializes RawContent into GetOKContent and caches it, and ContentOK exposes the result
 * as that type.
 */
namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.AdminRoles
{
    using System.Net.Http;
    using System.Threading.Tasks;

    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks on the async read, and ConfigureAwait(false) keeps the
                        // continuation off any captured context. A failed read surfaces its own
                        // exception rather than an AggregateException.
                        this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                // For any status other than OK nothing is cached, so this returns null and each
                // access reruns the switch.
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK
        {
            get
            {
                return this.Content as GetOKContent;
            }
        }
    }
}
