/*
 * Holds the reply from the message definition GET and deserializes its body lazily. Only a 200 OK
 * body becomes this namespace's GetOKContent, which is then cached; other statuses give null.
 */
namespace Melvimex.Communication.Api.Resources.Specials.MessageDefinitions.MessageDefUuid
{
    /// <summary>
    /// Response of HTTP-operation get
    /// </summary>
    public class GetResponse: Melvimex.Communication.Api.Base.Response
    {
        #region Private members

        Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        #endregion // Private members

        #region Properties

        /// <summary>
        /// Typed response content
        /// </summary>
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // A cached result short-circuits, so the body stream is parsed at most once after
                // a successful read.
                if (this._typedContent != null)
                    return this._typedContent;

                switch (this.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Synchronous wait on the JSON read; exceptions from malformed content are
                        // thrown from this property getter.
                        _typedContent = System.Net.Http.HttpContentExtensions.ReadAsAsync<GetOKContent>(this.RawContent).ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return this._typedContent;
            }
        }

        /// <summary>
        /// Response content when status code is 200 (OK)
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get
            {
                // Returns null for any non-200 status, because Content stays null in that case.
                return this.Content as GetOKContent;
            }
        }

        #endregion // Properties
    }
}
