using System;
using Melvimex.Common.Types;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Presentation.Component;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Service.Contracts;
using Melvimex.Sign.Presentation.Controller.Contracts;
using Melvimex.Sign.Presentation.Processor.Contracts;
using Melvimex.Sign.Presentation.View;
using Melvimex.Sign.Presentation.ViewModel;
using Task = System.Threading.Tasks.Task;

namespace Melvimex.Sign.Presentation.Controller
{
    /// <summary>
    /// The controller for the webview in the view dialog
    /// </summary>
    public class ViewDialogController : ContainerAwareController, IDialogController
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
        /// Constructor
        /// </summary>
        /// <param name="document">The document</param>
        /// <param name="message">The message</param>
        public ViewDialogController(DocumentViewModel document, IMessageViewModel message)
        {
            _document = document;
            _message = message;
        }

        /// <summary>
        /// Method handling the web messages of the view dialog
        /// In scope of the handling all messages results in closing the dialog 
        /// </summary>
        /// <param name="dialog">The dialog</param>
        /// <param name="webessageAsJson">The web message</param>
        public void HandleWebMessage(MelvimexSignDialog dialog, string webessageAsJson)
        {
            // Messages the processor cannot read yield null and are dropped, so the dialog stays
            // open instead of closing.
            var wm = _webMessageProcessor.Process(webessageAsJson);
            if (wm == null)
                return;

            switch (wm.Type)
            {
                // Only a session request keeps the dialog open; every other message type, known or
                // not, closes the view dialog.
                case "sessionRequested":
                    // Not awaited: the handler returns at once while the token fetch and the post
                    // back run on their own, so a failure there never reaches this switch.
                    ProvideSessionData(dialog);
                    break;
                default:
                    dialog.Close();
                    break;
            }
        }

        /// <summary>
        /// We can handle each of the messages received from the view window, but in this case we want to:
        /// - Get a download grant token
        /// - Send this download grant token and a refresh token back into the dialog (so the user can interact with our API in scope of the session)
        /// </summary>
        /// <param name="dialog">The dialog</param>
        private async Task ProvideSessionData(MelvimexSignDialog dialog)
        {
            // This can be null when retrieval fails or access was reset; it is then concatenated
            // as an empty string, so the page receives an empty download grant token.
            var downloadGrantToken = await GetDownloadGrantToken(_message);

            // The JSON is built by hand without escaping, so it stays well formed only while the
            // token values contain no quote or backslash characters.
            var messageToPost = "{\"type\":\"sessionDataResponse\", \"payload\": {\"refreshToken\":\"" + _message.Account.RefreshToken.Value + "\", \"downloadGrantToken\": \"" + downloadGrantToken + "\"}}";
            // PostMessage must run on the dialog's UI thread, and after the awaited token fetch
            // this method may have resumed on another thread.
            await dialog.Dispatcher.BeginInvoke(new Action(() =>
            {
                dialog.PostMessage(messageToPost);
            }));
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
            // Only the retrieval service's own exception is caught here; any other exception type
            // faults the task, which nobody awaits.
            try
            {
                var downloadGrantToken = await _downloadGrantTokenRetrievalService
                    .RetrieveDownloadGrantToken(messageViewModel.Access, messageViewModel.Account);
                return downloadGrantToken;
            }
            catch (DownloadGrantTokenRetrievalException dgte)
            {
                // Logged as a warning because the view can still open without a download token.
                _logger.LogException(dgte, ELogLevel.Warning, messageViewModel.Account);
            }

            // Reached only after a logged retrieval failure; a null from the service on success is
            // returned above.
            return null;
        }

        /// <summary>
        /// Standard close behaviour 
        /// </summary>
        /// <param name="dialog">The dialog to close</param>
        public void HandleClosing(MelvimexSignDialog dialog)
        {
            dialog.Close();
        }
    }
}
