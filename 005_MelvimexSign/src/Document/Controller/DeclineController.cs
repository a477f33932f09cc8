/*
 * Declines a document for the current user. It first retrieves a download grant token for the
 * message's access and account, then passes the document, account and token to the decline
 * service. When that succeeds, it marks the current user's recipient entry as declined. Failures
 * in either step are logged as warnings against the account and not rethrown, and the view model
 * is left unchanged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Service.Contracts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Controller
{
    public class DeclineController
    {
        private readonly IDocumentDeclineService _documentDeclineService;
        private readonly IDownloadGrantTokenRetrievalService _downloadGrantTokenRetrievalService;
        private readonly ILogger _logger;

        public DeclineController(
            IDocumentDeclineService documentDeclineService,
            IDownloadGrantTokenRetrievalService downloadGrantTokenRetrievalService,
            ILogger logger)
        {
            _documentDeclineService = documentDeclineService;
            _downloadGrantTokenRetrievalService = downloadGrantTokenRetrievalService;
            _logger = logger;
        }

        public async Task Decline(DocumentViewModel documentViewModel, IMessageViewModel messageViewModel)
        {
            var downloadGrantToken = await GetDownloadGrantToken(messageViewModel);

            // A null token means retrieval failed and has already been logged, so the decline
            // request is skipped.
            if (downloadGrantToken is null)
            {
                return;
            }

            try
            {
                await _documentDeclineService.Decline(documentViewModel.Document, messageViewModel.Account, downloadGrantToken);
                // This runs only if the service call returned without throwing. It needs at least
                // one recipient with IsCurrentUser set; otherwise First throws, and the catch
                // below does not handle that exception.
                documentViewModel.Recipients.First(r => r.IsCurrentUser).HasDeclined = true;
            }
            catch (DocumentDeclineException documentDeclineException)
            {
                // The shown decline service wraps every failure in DocumentDeclineException, so
                // this catch covers all of its errors.
                _logger.LogException(documentDeclineException, ELogLevel.Warning, messageViewModel.Account);
            }
        }

        private async Task<string> GetDownloadGrantToken(IMessageViewModel messageViewModel)
        {
            try
            {
                var downloadGrantToken = await _downloadGrantTokenRetrievalService.RetrieveDownloadGrantToken(messageViewModel.Access, messageViewModel.Account);

                return downloadGrantToken;
            }
            catch (DownloadGrantTokenRetrievalException documentDownloadException)
            {
                _logger.LogException(documentDownloadException, ELogLevel.Warning, messageViewModel.Account);
            }

            // This is reached only after a retrieval exception was caught and logged, and the null
            // tells Decline to stop.
            return null;
        }
    }
}
