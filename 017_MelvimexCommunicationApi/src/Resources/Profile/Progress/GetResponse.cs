/*
 * Result of the profile progress Get, turning an OK body into GetOKContent on first access to
 * Content.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

using Melvimex.Communication.Api.Resources.Profile.Progress;

namespace Melvimex.Communication.Api.Resources.Profile.Progress
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;
        public override ResponseContent Content { get {
                // Later reads reuse the parsed object, so the body is read only once.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks the calling thread until the body is read and parsed; other
                        // statuses leave the field null.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return _typedContent;
            } }

        /// <summary>
        /// When HttpStatusCode is OK
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get
            {
                // Null unless the status is OK.
                return this.Content as GetOKContent;
            }
        }

    }
}
