namespace Melvimex.Sign.Presentation.ViewModel
{
    /// <summary>
    /// A Reviewer is shown as read-only and does not sign.
    /// </summary>
    public enum RecipientType
    {
        /// <summary>
        /// Name (E-mail)
        /// </summary>
        Signer,

        /// <summary>
        /// Name (Read-Only)
        /// </summary>
        Reviewer
    }
}
