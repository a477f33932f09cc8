using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sessions.Current
{
    /// <summary>
    /// Typed response for the current session; only status 200 is parsed.
    /// </summary>
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // Cached after the first successful parse.
                if (_typedContent != null)
                    return _typedContent;

                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocking read of the JSON body into the current-session content type.
                        _typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Sessions.Current.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Returns the content of the response, or null if; 1) the response code is not OK (200), 2) Content conversion did not take place yet OR 3) Content conversion was not possible.
        /// </summary>
        public virtual Melvimex.Communication.Api.Resources.Sessions.Current.GetOKContent ContentOK
        {
            // Null when the status was not 200.
            get { return this.Content as Melvimex.Communication.Api.Resources.Sessions.Current.GetOKContent; }
        }

    }
}
