/*
 * Holds the reply from the user information GET and deserializes it on first access. A 200 OK body
 * becomes this namespace's GetOKContent and is cached; any other status leaves Content null.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation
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
                // Returns the cached object once one exists, so the body is parsed at most once
                // after success.
                if (this._typedContent != null)
                    return this._typedContent;

                switch (this.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks until the JSON is read. Malformed content throws from this
                        // getter, not from the earlier Get call.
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
                // Null for any status other than 200, or when the body deserialized to null.
                return this.Content as GetOKContent;
            }
        }

        #endregion // Properties
    }
}
