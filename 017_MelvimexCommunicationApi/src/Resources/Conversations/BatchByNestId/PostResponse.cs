/*
 * Parses the nest-id batch reply on first access of Content and keeps the result. A 200 status
 * gives PostOKContent, and any other status gives null.
 */
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Conversations.BatchByNestId
{
    public partial class PostResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // A cached value is returned straight away. For statuses other than 200 nothing is
                // cached, so later calls run the switch again and still return null.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Reads the body synchronously by blocking on ReadAsAsync.
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Null unless the status was 200.
        /// </summary>
        public virtual PostOKContent ContentOK
        {
            get
            {
                return Content as PostOKContent;
            }
        }
    }
}
