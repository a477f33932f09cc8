using Melvimex.Sign.Presentation.View;

namespace Melvimex.Sign.Presentation.Controller.Contracts
{
    /// <summary>
    /// Controller for Melvimex sign dialog to handle all its logic (i.e. closing, handling web messages).
    /// </summary>
    public interface IDialogController
    {
        /// <summary>
        /// Receives the raw JSON from the dialog's web view; it is parsed into a WebMessage by the
        /// processor.
        /// </summary>
        void HandleWebMessage(MelvimexSignDialog dialog, string webessageAsJson);
        /// <summary>
        /// Called when the dialog closes so the controller can finish its own handling.
        /// </summary>
        void HandleClosing(MelvimexSignDialog dialog);
    }
}
