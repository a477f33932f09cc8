using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Restore
{
    /// <summary>
    /// Typed response for restore; the body is parsed only for status 200.
    /// </summary>
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // Parsing happens once; later reads return the cached object.
                if (_typedContent != null)
                    return _typedContent;

                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Synchronous wait on the read; the first Content access can block the
                        // calling thread until the body is read.
                        _typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Restore.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Returns the content of the response, or null if; 1) the response code is not OK (200), 2) Content conversion did not take place yet OR 3) Content conversion was not possible.
        /// </summary>
        public virtual Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Restore.GetOKContent ContentOK
        {
            get { return this.Content as Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Restore.GetOKContent; }
        }

    }
}
