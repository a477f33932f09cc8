using System;
using Melvimex.Accounts;
using Melvimex.Common.Types;
using Melvimex.Presentation.Component;
using Melvimex.Sign.Presentation.Controller.Contracts;
using Melvimex.Sign.Presentation.Processor.Contracts;
using Melvimex.Sign.Presentation.View;
using Task = System.Threading.Tasks.Task;

namespace Melvimex.Sign.Presentation.Controller
{
    /// <summary>
    /// The controller for the sign overview
    /// </summary>
    public class SignOverviewController : ContainerAwareController, IDialogController
    {
        /// <summary>
        /// The account
        /// </summary>
        private readonly IAccount _account;
        /// <summary>
        /// The web message processor for extracting message arguments coming from the dialog
        /// </summary>
        private readonly IWebMessageProcessor _webMessageProcessor = Get<IWebMessageProcessor>();
        /// <summary>
        /// The logger
        /// </summary>
        private readonly Common.Interfaces.ILogger _logger = Get<Common.Interfaces.ILogger>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="account">The account</param>
        public SignOverviewController(IAccount account)
        {
            _account = account;
        }

        /// <summary>
        /// Standard handling, ignores most messages / closes dialog at unhandled scenarios'
        /// </summary>
        /// <param name="dialog">The dialog</param>
        /// <param name="webessageAsJson">The message from the dialog</param>
        public void HandleWebMessage(MelvimexSignDialog dialog, string webessageAsJson)
        {
            // Unreadable messages yield null and are ignored without closing the overview.
            var wm = _webMessageProcessor.Process(webessageAsJson);

            if (wm == null)
                return;

            switch (wm.Type)
            {
                case "sessionRequested":
                    // A null account gives an empty address in the log, but a null EmailAddress on
                    // a real account would throw.
                    _logger.LogMessage("Sign dialog session requested for " + _account?.EmailAddress.Canonical, Common.Types.ELogLevel.Info);
                    // Not awaited; the post back happens after this handler has returned.
                    ProvideSessionData(dialog);
                    break;
                default:
                    dialog.Close();
                    break;
            }
        }

        /// <summary>
        /// Provide the session data
        /// </summary>
        /// <param name="dialog">The dialog for which </param>
        private async Task ProvideSessionData(MelvimexSignDialog dialog)
        {
            // Like the prepare dialog, the overview sends the literal string "null" as its
            // download grant token and only the refresh token is real.
            var messageToPost =
                "{\"type\": \"sessionDataResponse\", \"payload\": {\"refreshToken\":\"" +
                _account?.RefreshToken.Value + "\", \"downloadGrantToken\": \"null\"}}";

            // PostMessage must run on the dialog's UI thread.
            await dialog.Dispatcher.BeginInvoke(new Action(() =>
            {
                dialog.PostMessage(messageToPost);
            }));

            _logger.LogMessage($"Provided session data in scope of overview dialog session", Common.Types.ELogLevel.Info);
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
