/*
 * Uploads a selected file for an account and stores the server's document on the view model,
 * setting the file view model's name, size and progress flags around the call. Failures are logged
 * and turned into an error message on the file view model instead of being thrown. The flags are
 * reset in a finally block.
 */
using System.Threading.Tasks;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Service.Contracts;
using Melvimex.Core.FileSystem.Model.Contracts;
using Melvimex.Accounts;
using Melvimex.Common.Interfaces;
using Melvimex.Localization.Properties;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Controller
{
    public class UploadController
    {
        private readonly IDocumentUploadService _documentUploadService;
        private readonly ILogger _errorReporter;

        public UploadController(IDocumentUploadService documentUploadService, ILogger errorReporter)
        {
            _documentUploadService = documentUploadService;
            _errorReporter = errorReporter;
        }

        public async Task Upload(IFile file, DocumentViewModel documentViewModel, IAccount account)
        {
            var fileViewModel = documentViewModel.File;

            fileViewModel.FileName = file.Name;
            fileViewModel.FileSize = file.Stream.Length;

            StartUpload(fileViewModel);

            try
            {
                // On failure this assignment never happens, so the view model keeps whatever
                // document it had before.
                documentViewModel.Document = await _documentUploadService.UploadDocument(file, account);
            }
            catch (DocumentUploadException e)
            {
                _errorReporter.LogException(e);

                fileViewModel.HasUploadFailed = true;
                // For this and the invalid-document case, the exception's own message is what the
                // user sees.
                fileViewModel.UploadError = e.Message;
            }
            catch (DocumentInvalidException e)
            {
                _errorReporter.LogException(e);

                fileViewModel.HasUploadFailed = true;
                fileViewModel.UploadError = e.Message;
            }
            catch (System.Exception e)
            {
                _errorReporter.LogException(e);

                fileViewModel.HasUploadFailed = true;
                // Any other exception shows the localized general upload-failure text instead of
                // its own message.
                fileViewModel.UploadError = Localization.Properties.Resources.melvimexSign_GeneralUploadDocumentFailedMessage;
            }
            finally
            {
                StopUpload(fileViewModel);
            }
        }

        private void StartUpload(FileViewModel fileViewModel)
        {
            fileViewModel.IsFileSelected = true;
            fileViewModel.IsFileUploading = true;
            fileViewModel.HasUploadFailed = false;
        }

        private void StopUpload(FileViewModel fileViewModel)
        {
            fileViewModel.IsFileUploading = false;
            // The file counts as ready only when the upload did not fail. A failure leaves
            // IsFileReady false while IsFileSelected stays true from StartUpload.
            fileViewModel.IsFileReady = !fileViewModel.HasUploadFailed;
        }
    }
}
