/*
 * Asks the preparation service to prepare a document for an account, then copies the resulting
 * server status onto the existing view model's document. Only DocumentPreparationException is
 * caught and logged as a warning. In that case the status stays unchanged, and any other exception
 * reaches the caller.
 */
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common.Interfaces;
using Melvimex.Sign.Document.Service.Contracts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Controller
{
    public class PrepareController : Contracts.IPrepareController
    {
        private readonly IDocumentPreparationService _documentPreparationService;
        private readonly ILogger _errorReporter;

        public PrepareController(IDocumentPreparationService documentPreparationService, ILogger errorReporter)
        {
            _documentPreparationService = documentPreparationService;
            _errorReporter = errorReporter;
        }

        public async Task Prepare(DocumentViewModel documentViewModel, IAccount account)
        {
            try
            {
                var document = await _documentPreparationService.Prepare(documentViewModel, account);

                // Only the status is taken from the response; every other field of the view
                // model's document stays as it was.
                documentViewModel.Document.DocumentStatus = document.Document.Status;
            }
            catch (Exception.DocumentPreparationException e)
            {
                _errorReporter.LogException(e, Common.Types.ELogLevel.Warning);
            }
        }
    }
}
