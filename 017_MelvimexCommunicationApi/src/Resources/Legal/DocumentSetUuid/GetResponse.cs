/*
 * Wraps the raw reply of the document set GET. A 200 body becomes this namespace's GetOKContent on
 * the first access to Content and is cached in _typedContent.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Legal.DocumentSetUuid
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case (HttpStatusCode)200:
                        // ReadAsAsync runs synchronously here through GetResult, so the first
                        // Content read blocks the caller until the body is parsed.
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
} // end namespace
