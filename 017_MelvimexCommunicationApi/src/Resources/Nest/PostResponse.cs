/*
 * Response of the document POST; it parses the body into PostCreatedContent only for 201 Created.
 */
namespace Melvimex.Communication.Api.Resources.Nest
{
    using System = global::System;
    using System.Net.Http;

    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // Once parsed, the body is cached; other statuses leave it null, so every read
                // returns null.
                if (_typedContent != null)
                    return _typedContent;
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.Created:
                        // Blocks the calling thread until the body is read and deserialized.
                        _typedContent = RawContent.ReadAsAsync<PostCreatedContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    default:
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Null whenever the status was not 201 Created.
        /// </summary>
        public virtual PostCreatedContent ContentCreated => Content as PostCreatedContent;
    }
}
