namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid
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
                // Nothing ever assigns this field, so Content is always null; read RawContent
                // instead.
                return this._typedContent;
            }
        }

        #endregion // Properties
    }
}
