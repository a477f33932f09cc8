/*
 * Removes a document through the removal service on behalf of an account. Every exception is
 * caught and only logged, so a caller awaiting Delete never sees a failure and gets no signal
 * whether the removal succeeded.
 */
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common.Interfaces;
using Melvimex.Sign.Document.Service.Contracts;

namespace Melvimex.Sign.Document.Controller
{
    public class DeleteController
    {
        private readonly IDocumentRemovalService _documentRemovalService;
        private readonly ILogger _errorReporter;


        public DeleteController(IDocumentRemovalService documentRemovalService, ILogger errorReporter)
        {
            _documentRemovalService = documentRemovalService;
            _errorReporter = errorReporter;
        }

        public async Task Delete(Model.Document document, IAccount account)
        {
            try
            {
                await _documentRemovalService.RemoveDocument(document, account);
            }
            catch (System.Exception e)
            {
                // Logged through the plain overload, with no level or account attached.
                _errorReporter.LogException(e);
            }
        }
    }
}
