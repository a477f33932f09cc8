/*
 * Loads documents from the retrieval service into view models and keeps them in step with the
 * server state. Get adds a newly built view model to the hosted view model's list. Refresh copies
 * recipient signing statuses and the document status onto an existing view model.
 * VerifyIfDocumentIsPrepared compares the server state with the view model's signers. Known
 * retrieval and validation exceptions are logged as warnings instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Accounts;
using Melvimex.Common.Interfaces;
using Melvimex.Communication.Sign.Models;
using Melvimex.Sign.Document.Builder.Contracts;
using Melvimex.Sign.Document.Controller.Contracts;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Service.Contracts;
using Melvimex.Sign.Message.DTO;
using Melvimex.Sign.Presentation.Factory.Contracts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Controller
{
    public class GetController : IGetController
    {
        private readonly IDocumentRetrievalService _documentRetrievalService;
        private readonly ILogger _logger;
        private readonly IDocumentViewModelFactory _documentViewModelFactory;

        public GetController(
            IDocumentRetrievalService documentRetrievalService,
            ILogger logger,
            IDocumentViewModelFactory documentViewModelFactory)
        {
            _documentRetrievalService = documentRetrievalService;
            _logger = logger;
            _documentViewModelFactory = documentViewModelFactory;
        }
        public async Task Get(MelvimexSignHostedViewModel viewModel, DocumentDTO documentDto)
        {
            try
            {
                // The retrieved content is turned into a view model before anything is added, so
                // if retrieval or creation throws, the list stays unchanged.
                var documentViewModel = _documentViewModelFactory.CreateFromDTO(await _documentRetrievalService.Get(documentDto.Uuid, viewModel.Message.Account), viewModel.Message.Account);

                viewModel.Documents.Add(documentViewModel);
            }
            catch (DocumentRetrievalException e)
            {
                _logger.LogException(e, Common.Types.ELogLevel.Warning);
            }
            catch (DocumentInvalidException e)
            {
                _logger.LogException(e, Common.Types.ELogLevel.Warning);
            }
        }

        public async Task Refresh(DocumentViewModel documentViewModel, IAccount account)
        {
            if (documentViewModel.Document == null)
            {
                return;
            }

            try
            {
                // Retrieval happens before any assignment, so a DocumentRetrievalException leaves
                // the view model exactly as it was.
                var documentResponseContent = await _documentRetrievalService.Get(documentViewModel.Document.Uuid, account);
                // Signers and reviewers are merged into one list and matched the same way.
                var recipients = documentResponseContent.Signers.ToList();
                recipients.AddRange(documentResponseContent.Reviewers);

                recipients.Map(recipient =>
                {
                    // Matching is by email, ignoring case. A server recipient with no matching
                    // view-model recipient is skipped, and view-model recipients absent on the
                    // server keep their old status.
                    var recipientViewModel = documentViewModel.Recipients.FirstOrDefault(r => r.Email.Equals(recipient.Email, StringComparison.OrdinalIgnoreCase));
                    if (recipientViewModel == null)
                    {
                        return;
                    }

                    // Server statuses map one to one by name, except Waiting, which becomes
                    // SignesNext. Any status not listed falls back to
                    // RecipientSigningStatus.Waiting.
                    recipientViewModel.SigningStatus = recipient.SigningStatus switch
                    {
                        EDocumentRecipientSigningStatus.ToSign => RecipientSigningStatus.ToSign,
                        EDocumentRecipientSigningStatus.Declined => RecipientSigningStatus.Declined,
                        EDocumentRecipientSigningStatus.Signed => RecipientSigningStatus.Signed,
                        EDocumentRecipientSigningStatus.Waiting => RecipientSigningStatus.SignesNext,
                        EDocumentRecipientSigningStatus.CannotSign => RecipientSigningStatus.CannotSign,
                        EDocumentRecipientSigningStatus.CannotReceiveCopy => RecipientSigningStatus.CannotReceiveCopy,
                        EDocumentRecipientSigningStatus.ReceivesCopy => RecipientSigningStatus.ReceivesCopy,
                        EDocumentRecipientSigningStatus.ReceivedCopy => RecipientSigningStatus.ReceivedCopy,
                        _ => RecipientSigningStatus.Waiting
                    };
                });

                documentViewModel.Document.DocumentStatus = documentResponseContent.Document.Status;
            }
            catch (DocumentRetrievalException e)
            {
                _logger.LogException(e, Common.Types.ELogLevel.Warning);
            }
        }

        public async Task<bool> VerifyIfDocumentIsPrepared(DocumentViewModel documentViewModel, IAccount account)
        {
            try
            {
                var documentResponseContent = await _documentRetrievalService.Get(documentViewModel.Document.Uuid, account);
                // True only when the status is Prepared, the signer counts are equal and every
                // view-model signer's email appears among the server signers, ignoring case. For
                // example, view signers a and b against server signers A and b gives true. Against
                // server signers a and a, the counts match but b is missing, so the result is
                // false.
                return documentResponseContent.Document.Status == EDocumentStatus.Prepared &&
                       documentViewModel.Signers.Count() == documentResponseContent.Signers.Count &&
                       documentViewModel.Signers.All(vms => documentResponseContent.Signers.Any(s => s.Email.Equals(vms.Email, StringComparison.OrdinalIgnoreCase))); 
            }
            catch (DocumentRetrievalException e)
            {
                _logger.LogException(e, Common.Types.ELogLevel.Warning);
            }

            // Reached only after a logged retrieval failure, so a failed check reads as not
            // prepared.
            return false;
        }
    }
}
