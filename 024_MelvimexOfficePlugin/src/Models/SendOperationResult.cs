namespace Melvimex.OfficePlugin.Models
{
    /// <summary>
    /// The outcome of ISendOperations.ValidateAndSend, which OutlookController.OnSend acts on.
    /// </summary>
    public class SendOperationResult
    {
        /// <summary>
        /// The message went out through the backend; Outlook's own send must not go out as well.
        /// </summary>
        public bool SentViaApi { get; set; }

        /// <summary>
        /// The user or a check stopped the send.
        /// </summary>
        public bool SendFlowCancelled { get; set; }

        public bool UnknownSendErrorOccurred { get; set; }

        /// <summary>
        /// Outlook's send is cancelled when the message was already sent through the backend or
        /// when the send flow was stopped.
        /// </summary>
        public bool ShouldStopOriginalSendEvent => SentViaApi || SendFlowCancelled;
    }
}
