using System;
using Melvimex.Accounts;
using Melvimex.Common.Types;
using Melvimex.Presentation.Component;
using Melvimex.Sign.Document.Controller.Contracts;
using Melvimex.Sign.Presentation.Controller.Contracts;
using Melvimex.Sign.Presentation.Processor.Contracts;
using Melvimex.Sign.Presentation.View;
using Melvimex.Sign.Presentation.ViewModel;
using Task = System.Threading.Tasks.Task;

namespace Melvimex.Sign.Presentation.Controller
{
    /// <summary>
    /// The controller for the webdialog in scope of preparing a document 
    /// </summary>
    public class PrepareDialogController : ContainerAwareController, IDialogController
    {
        /// <summary>
        /// The document
        /// </summary>
        private readonly DocumentViewModel _document;
        /// <summary>
        /// The account
        /// </summary>
        private readonly IAccount _account;
        /// <summary>
        /// The web message processor for extracting data from the messages in the dialog
        /// </summary>
        private readonly IWebMessageProcessor _webMessageProcessor = Get<IWebMessageProcessor>();
        /// <summary>
        /// The controller for getting (refreshing data)
        /// </summary>
        private readonly IGetController _getController = Get<IGetController>();
        /// <summary>
        /// The logger
        /// </summary>
        private readonly Common.Interfaces.ILogger _logger = Get<Common.Interfaces.ILogger>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="document">The document</param>
        /// <param name="account">The account</param>
        public PrepareDialogController(DocumentViewModel document, IAccount account)
        {
            _document = document;
            _account = account;
        }
        
        /// <summary>
        /// Standard handling of web messages, when requesting a session, provide , when document is prepared, perform an online retrieval of our document and when
        /// not we close the dialog.
        /// </summary>
        /// <param name="dialog">The dialog on which we want to handle events</param>
        /// <param name="webessageAsJson">The message as string</param>
        public void HandleWebMessage(MelvimexSignDialog dialog, string webessageAsJson)
        {
            var wm = _webMessageProcessor.Process(webessageAsJson);

            if (wm == null)
                return;

            switch (wm.Type)
            {
                case "sessionRequested":
                    // The null-conditional guards only the account; a non-null account with a null
                    // EmailAddress would still throw.
                    _logger.LogMessage("Prepare dialog session requested for " + _account?.EmailAddress.Canonical, Common.Types.ELogLevel.Info);
                    // Not awaited, so posting the session data runs on its own after this handler
                    // returns.
                    ProvideSessionData(dialog);
                    break;
                // The preparation page reports completion, so the local document is refreshed from
                // the service before the dialog goes away.
                case "documentPrepared":
                    // Fire-and-forget: the dialog closes without waiting, and a failure in the
                    // refresh goes unobserved.
                    Refresh();
                    dialog.Close();
                    break;
                default:
                    dialog.Close();
                    break;
            }
        }
        
        /// <summary>
        /// Perform the refresh
        /// </summary>
        private async Task Refresh()
        {
            // Passes the account given at construction, which may be null.
            await _getController.Refresh(_document, _account);
        }
        
        /// <summary>
        /// Provides the session data back into the window, in scope of this dialog we only want to send back the refresh token and
        /// a download grant token initialized as `null`
        /// </summary>
        /// <param name="dialog">The dialog to post the message back into</param>
        private async Task ProvideSessionData(MelvimexSignDialog dialog)
        {
            // The prepare page gets no real download grant, so the field holds the string "null"
            // in quotes, not a JSON null. With a null account the refresh token part becomes
            // empty.
            var messageToPost = "{\"type\": \"sessionDataResponse\", \"payload\": {\"refreshToken\":\"" + _account?.RefreshToken.Value + "\", \"downloadGrantToken\": \"null\"}}";

            // PostMessage must run on the dialog's UI thread, whichever thread this method is
            // running on.
            await dialog.Dispatcher.BeginInvoke(new Action(() =>
            {
                dialog.PostMessage(messageToPost);
            }));

            _logger.LogMessage($"Provided session data in scope of prepare dialog session", Common.Types.ELogLevel.Info);
        }
        
        /// <summary>
        /// Handle the closing of the dialog
        /// </summary>
        /// <param name="dialog">The dialog to close</param>
        public void HandleClosing(MelvimexSignDialog dialog)
        {
            // The document is refreshed on every close as well as after "documentPrepared", so
            // that path refreshes twice. The refresh is not awaited.
            Refresh();
            dialog.Close();
        }
    }
}
