namespace Melvimex.Office.Interop
{
    /// <summary>
    /// Redemption counterpart to the Office releaser; it shares the untyped base, so callers pass
    /// RDO objects through these typed overloads rather than the obsolete one. Unlike the Office
    /// contract, the session overload carries no block here, so releasing an RDOSession compiles
    /// with no warning; callers must decide themselves whether the session is still shared by other
    /// RDO objects before passing it.
    /// </summary>
    public interface IRedemptionComObjectReleaser : IGenericComObjectReleaser
    {
        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">UserProperty COM object to release.</param>
        void TryRelease(global::Redemption.RDOUserProperty obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">UserProperties COM object to release.</param>
        void TryRelease(global::Redemption.RDOUserProperties obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Recipient COM object to release.</param>
        void TryRelease(global::Redemption.RDORecipient obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Recipients COM object to release.</param>
        void TryRelease(global::Redemption.RDORecipients obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">SelectNamesDialog COM object to release.</param>
        void TryRelease(global::Redemption.RDOSelectNamesDialog obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">AddressEntry COM object to release.</param>
        void TryRelease(global::Redemption.RDOAddressEntry obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">ContactItem COM object to release.</param>
        void TryRelease(global::Redemption.RDOContactItem obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">MailItem COM object to release.</param>
        void TryRelease(global::Redemption.RDOMail obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Session COM object to release.</param>
        void TryRelease(global::Redemption.RDOSession obj);
    }
}
