/*
 * Response of the email-setting read; it parses the body into GetOKContent only for 200 OK.
 */
namespace Melvimex.Communication.Api.Resources.Notifications.Email
{
    using System = global::System;
    using System.Net.Http;

    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // Once parsed, the body is cached; for other statuses it stays null on every read.
                if (_typedContent != null)
                    return _typedContent;
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks the calling thread until the body is read and deserialized.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    default:
                        break;
                }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK => Content as GetOKContent;
    }
}
