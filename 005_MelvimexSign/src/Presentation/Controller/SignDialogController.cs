using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Common.Types;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Presentation.Component;
using Melvimex.Sign.Analytics.Logger.Contracts;
using Melvimex.Sign.Document.Controller.Contracts;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Document.Service.Contracts;
using Melvimex.Sign.Presentation.Controller.Contracts;
using Melvimex.Sign.Presentation.Processor.Contracts;
using Melvimex.Sign.Presentation.View;
using Melvimex.Sign.Presentation.ViewModel;
using Task = System.Threading.Tasks.Task;

namespace Melvimex.Sign.Presentation.Controller
{
    /// <summary>
    /// The controller for the webview in the sign dialog
    /// </summary>
    public class SignDialogController : ContainerAwareController, IDialogController
    {
        /// <summary>
        /// The document
        /// </summary>
        private readonly DocumentViewModel _document;
        /// <summary>
        /// The message
        /// </summary>
        private readonly IMessageViewModel _message;
        /// <summary>
        /// The other signing documents
        /// </summary>
        private readonly IEnumerable<DocumentViewModel> _documents;
        /// <summary>
        /// The web message processor for extracting data from the messages in webview
        /// </summary>
        private readonly IWebMessageProcessor _webMessageProcessor = Get<IWebMessageProcessor>();
        /// <summary>
        /// The download grant token retrieval service for fetching a download token used in scope of a session in the view window
        /// </summary>
        private readonly IDownloadGrantTokenRetrievalService _downloadGrantTokenRetrievalService = Get<IDownloadGrantTokenRetrievalService>();
        /// <summary>
        /// The logger
        /// </summary>
        private readonly Common.Interfaces.ILogger _logger = Get<Common.Interfaces.ILogger>();
        /// <summary>
        /// The analytics logging wrapper
        /// </summary>
        private readonly IAnalyticsLoggerWrapper _analyticsLoggingWrapper = Get<IAnalyticsLoggerWrapper>();
        /// <summary>
        /// The controller for getting (refreshing data)
        /// </summary>
        private readonly IGetController _getController = Get<IGetController>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="document">The document</param>
        /// <param name="message">The message</param>
        /// <param name="documents">The other signing documents</param>
        public SignDialogController(DocumentViewModel document, IMessageViewModel message, IEnumerable<DocumentViewModel> documents)
        {
            _document = document;
            _message = message;
            _documents = documents;
        }

        /// <summary>
        /// Method handling the web messages of the sign dialog
        /// </summary>
        /// <param name="dialog">The dialog</param>
        /// <param name="webessageAsJson">The web message</param>
        public void HandleWebMessage(MelvimexSignDialog dialog, string webessageAsJson)
        {
            // Null means the message could not be processed; it is ignored and the dialog stays
            // open.
            var wm = _webMessageProcessor.Process(webessageAsJson);
            if (wm == null)
                return;

            switch (wm.Type)
            {
                case "sessionRequested":
                    // Unlike the other members here, this dereferences _message and its account
                    // without null checks, so a null message throws inside the handler.
                    _logger.LogMessage("Sign dialog session requested for " + _message.Account.EmailAddress.Canonical, Common.Types.ELogLevel.Info);
                    // Not awaited: token retrieval and posting continue after the handler returns.
                    ProvideSessionData(dialog);
                    break;
                case "documentSigned":
                    // Analytics get the signed document together with the other signing documents;
                    // every argument is null-conditional, so missing data is passed as null
                    // instead of throwing.
                    _analyticsLoggingWrapper.LogDocumentSigned(_document?.Document, _documents?.Select(dvm => dvm.Document), _message?.Account);
                    // Both signing outcomes change the document's state on the service, so it is
                    // refreshed. The call is not awaited and the dialog closes right away.
                    Refresh();
                    dialog.Close();
                    break;
                // A declined signature refreshes the document but is not reported to analytics.
                case "signingDeclined":
                    Refresh();
                    dialog.Close();
                    break;
                // Any other message type closes the sign dialog without a refresh.
                default:
                    dialog.Close();
                    break;
            }
        }

        /// <summary>
        /// Perform the refresh of the insights message viewmodel
        /// </summary>
        private async Task Refresh()
        {
            // The account comes from the message and may be null here when the message is null.
            await _getController.Refresh(_document, _message?.Account);
        }
        
        /// <summary>
        /// We can handle each of the messages received from the view window, but in this case we want to:
        /// - Get a download grant token
        /// - Send this download grant token and a refresh token back into the dialog (so the user can interact with our API in scope of the session)
        /// </summary>
        /// <param name="dialog">The dialog</param>
        private async Task ProvideSessionData(MelvimexSignDialog dialog)
        {
            // Null on a failed retrieval or a reset of access; the concatenation below then sends
            // an empty token.
            var downloadGrantToken = await GetDownloadGrantToken(_message);

            // Hand-built JSON with no escaping; it depends on the token values containing no
            // quotes or backslashes.
            var messageToPost = "{\"type\":\"sessionDataResponse\", \"payload\": {\"refreshToken\":\"" + _message.Account.RefreshToken.Value + "\", \"downloadGrantToken\": \"" + downloadGrantToken + "\"}}";
            // PostMessage must run on the dialog's UI thread, and this method may have resumed on
            // another thread after the awaited fetch.
            await dialog.Dispatcher.BeginInvoke(new Action(() =>
            {
                dialog.PostMessage(messageToPost);
            }));

            _logger.LogMessage($"Provided session data in scope of sign dialog session", Common.Types.ELogLevel.Info);
        }

        /// <summary>
        /// Tries to get a download grant token to be used in scope of communicated within the view window
        /// 
        /// When something goes wrong we don't want to disrupt the user, but we do log it, so we know
        /// it went wrong for tracing auth issues later.
        /// If this goes wrong, we just return null
        /// </summary>
        /// <param name="messageViewModel">The message for which we want to fetch the token</param>
        private async System.Threading.Tasks.Task<string> GetDownloadGrantToken(IMessageViewModel messageViewModel)
        {
            // Only DownloadGrantTokenRetrievalException is swallowed; any other exception faults
            // the unawaited task without being seen.
            try
            {
                var downloadGrantToken = await _downloadGrantTokenRetrievalService
                    .RetrieveDownloadGrantToken(messageViewModel.Access, messageViewModel.Account);
                return downloadGrantToken;
            }
            catch (DownloadGrantTokenRetrievalException dgte)
            {
                // Logged as a warning with the account so authorization problems can be traced
                // later; the caller continues with null.
                _logger.LogException(dgte, ELogLevel.Warning, messageViewModel.Account);
            }
            return null;
        }

        /// <summary>
        /// Standard close behaviour 
        /// </summary>
        /// <param name="dialog">The dialog to close</param>
        public void HandleClosing(MelvimexSignDialog dialog)
        {
            // Closing by hand does not refresh the document; only the signed and declined messages
            // do.
            dialog.Close();
        }
    }
}
