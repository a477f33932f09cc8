using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys
{
    /// <Summary>
    /// HTTP Response Messages for Post
    /// </Summary>
    public class PostResponse: Response
    {
        private ResponseContent _typedContent;
        /// <summary>
        /// Only status 200 is parsed; other statuses leave Content null even when the server sent a
        /// body.
        /// </summary>
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null) return _typedContent;
                switch (StatusCode)
                        {
                            case HttpStatusCode.OK:
                                _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                                break;
                        }
                return _typedContent;
            }
        }

        /// <summary>
        /// Cast with as, so a null cache gives null rather than throwing.
        /// </summary>
        public virtual PostOKContent ContentOK { get { return Content as PostOKContent; } }

    }
}
