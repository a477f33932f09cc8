/*
 * Downloads the original, signed or report version of a document to a file the user chose, while
 * driving the progress flags of the file view model. Each public method first fetches a download
 * grant token for the message's access and account. It then hands a service call to the shared
 * Download helper, which marks the view model busy and saves the returned file. On any failure,
 * the helper logs, deletes the destination and flags the failure. If token retrieval fails,
 * nothing is downloaded and the view model flags stay untouched.
 */
using System.Threading.Tasks;
using Melvimex.Core.FileSystem.Service.Contracts;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Document.Service.Contracts;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Common.Interfaces;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Controller
{
    public class DownloadController
    {
        private readonly IDocumentDownloadService _documentDownloadService;
        private readonly IDownloadGrantTokenRetrievalService _downloadGrantTokenRetrievalService;
        private readonly IFileManager _fileManager;
        private readonly ILogger _logger;

        public DownloadController(
            IDocumentDownloadService documentDownloadService,
            IDownloadGrantTokenRetrievalService downloadGrantTokenRetrievalService,
            IFileManager fileManager,
            ILogger logger
        )
        {
            _documentDownloadService = documentDownloadService;
            _downloadGrantTokenRetrievalService = downloadGrantTokenRetrievalService;
            _fileManager = fileManager;
            _logger = logger;
        }

        public async Task DownloadOriginal(
            DocumentViewModel documentViewModel,
            File destinationFile,
            IMessageViewModel messageViewModel
        )
        {
            // A null token means retrieval failed and was already logged, so the method returns
            // before any state changes.
            var downloadGrantToken = await GetDownloadGrantToken(messageViewModel);
            if (downloadGrantToken == null)
            {
                return;
            }

            // The lambda delays the service call until Download has set the busy flags, so a
            // failure inside it reaches the same handler.
            await Download(documentViewModel, destinationFile,
                () => _documentDownloadService.DownloadOriginalDocument(documentViewModel.Document,
                    messageViewModel.Account, downloadGrantToken));
        }

        public async Task DownloadReport(
            DocumentViewModel documentViewModel,
            File destinationFile,
            IMessageViewModel messageViewModel
        )
        {
            var downloadGrantToken = await GetDownloadGrantToken(messageViewModel);
            if (downloadGrantToken == null)
            {
                return;
            }

            await Download(documentViewModel, destinationFile,
                () => _documentDownloadService.DownloadReport(documentViewModel.Document, messageViewModel.Account,
                    downloadGrantToken));
        }

        public async Task DownloadSigned(
            DocumentViewModel documentViewModel,
            File destinationFile,
            IMessageViewModel messageViewModel
        )
        {
            var downloadGrantToken = await GetDownloadGrantToken(messageViewModel);
            if (downloadGrantToken == null)
            {
                return;
            }

            await Download(documentViewModel, destinationFile,
                () => _documentDownloadService.DownloadSignedDocument(documentViewModel.Document,
                    messageViewModel.Account, downloadGrantToken));
        }

        private async Task Download(
            DocumentViewModel documentViewModel,
            File destinationFile,
            System.Func<Task<File>> downloadAction
        )
        {
            // HasDownloadFailed is reset here first, so a flag left over from an earlier failed
            // attempt does not carry into a new one.
            StartDownload(documentViewModel.File);

            try
            {
                var file = await downloadAction();

                await _fileManager.Save(file, destinationFile);
            }
            catch (System.Exception e)
            {
                _logger.LogException(e);

                // Deleting the destination keeps a partly written or empty file from being left
                // behind after a failure.
                _fileManager.Delete(destinationFile);

                documentViewModel.File.HasDownloadFailed = true;
            }
            finally
            {
                // Runs on success and on failure alike. It does not clear HasDownloadFailed, so
                // the view shows the file as ready and selected while still reporting the failure.
                StopDownload(documentViewModel.File);
            }
        }

        /// <summary>
        /// Only DownloadGrantTokenRetrievalException is caught and logged at error level with the
        /// account; any other exception propagates to the caller.
        /// </summary>
        private async Task<string> GetDownloadGrantToken(IMessageViewModel messageViewModel)
        {
            try
            {
                return await _downloadGrantTokenRetrievalService.RetrieveDownloadGrantToken(messageViewModel.Access, messageViewModel.Account);
            }
            catch (DownloadGrantTokenRetrievalException e)
            {
                _logger.LogException(e, Common.Types.ELogLevel.Error, messageViewModel.Account);
            }

            return null;
        }

        private void StartDownload(FileViewModel fileViewModel)
        {
            fileViewModel.IsFileSelected = false;
            fileViewModel.IsFileReady = false;
            fileViewModel.IsFileDownloading = true;
            fileViewModel.HasDownloadFailed = false;
        }

        private void StopDownload(FileViewModel fileViewModel)
        {
            fileViewModel.IsFileReady = true;
            fileViewModel.IsFileSelected = true;
            fileViewModel.IsFileDownloading = false;
        }
    }
}
