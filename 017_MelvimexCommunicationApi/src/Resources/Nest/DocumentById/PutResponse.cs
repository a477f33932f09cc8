/*
 * Response of the document PUT; it parses the body into PutOKContent only when the status is 200
 * OK.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById
{
    using System = global::System;
    using System.Net.Http;

    public class PutResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // Once parsed, the body is cached; for other statuses it stays null and every read
                // returns null.
                if (_typedContent != null)
                    return _typedContent;
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks the calling thread until the body is read and deserialized.
                        _typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    default:
                        break;
                }
                return _typedContent;
            }
        }

        public virtual PutOKContent ContentOK => Content as PutOKContent;
    }
}
