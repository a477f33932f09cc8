namespace Melvimex.Sign.Presentation.ViewModel
{
    /// <summary>
    /// Values before CannotReceiveCopy apply to signers and the rest to copy recipients, as the
    /// (sign) and (copy) prefixes mark.
    /// </summary>
    public enum RecipientSigningStatus
    {
        /// <summary>
        /// (sign)To be signed
        /// </summary>
        ToSign,
        /// <summary>
        /// (sign)Signed
        /// </summary>
        Signed,
        /// <summary>
        /// (sign)Waiting for my turn
        /// </summary>
        SignesNext,
        /// <summary>
        /// (sign)Declined
        /// </summary>
        Declined,
        /// <summary>
        /// (sign)Waiting for others
        /// </summary>
        Waiting,

        /// <summary>
        /// (sign)Can not sign
        /// </summary>
        CannotSign,

        /// <summary>
        /// (copy)Cannot receive copy, waiting for others
        /// </summary>
        CannotReceiveCopy,
        /// <summary>
        /// (copy)Waiting for dispatch
        /// </summary>
        ReceivesCopy,
        /// <summary>
        /// (copy)Received copy
        /// </summary>
        ReceivedCopy
    }
}
