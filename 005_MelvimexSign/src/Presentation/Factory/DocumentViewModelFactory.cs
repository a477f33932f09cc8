/*
 * Builds document view models for the sign pane, either as an empty default for a draft message or
 * from a document status returned by the service. The default version fills the recipient list
 * from the draft's sender and its recipients, skipping duplicate emails. The DTO version sorts
 * signers, appends reviewers and fills file details taken from the server's document record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Communication.Sign.Resources.Document.Id;
using Melvimex.Recipients;
using Melvimex.Messages;
using Melvimex.Sign.Document.Factory;
using Melvimex.Sign.Document.Factory.Contracts;
using Melvimex.Sign.Presentation.Factory.Contracts;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Accounts;

namespace Melvimex.Sign.Presentation.Factory;

public class DocumentViewModelFactory : IDocumentViewModelFactory
{
    private readonly IRecipientViewModelFactory _recipientViewModelFactory;
    private readonly IDocumentFactory _documentFactory;

    public DocumentViewModelFactory(IRecipientViewModelFactory recipientViewModelFactory, IDocumentFactory documentFactory)
    {
        _recipientViewModelFactory = recipientViewModelFactory;
        _documentFactory = documentFactory;
    }

    public DocumentViewModel CreateDefault(IMelvimexDraftMessage melvimexDraftMessage)
    {
        var documentViewModel = new DocumentViewModel();
        // The sender is always the first recipient. The current list is passed to the recipient
        // factory so the new entry can be built against what already exists.
        documentViewModel.Recipients.Add(_recipientViewModelFactory.CreateFromSender(melvimexDraftMessage.GetAccount(), documentViewModel.Recipients));

        var recipients = melvimexDraftMessage.GetRecipients().GetRecipients();
        recipients.Map(r =>
        {
            var recipient = _recipientViewModelFactory.CreateFromRecipient(r, documentViewModel.Recipients);

            if (!documentViewModel.Recipients.IsAny(rec => rec.Email?.Equals(recipient.Email, StringComparison.OrdinalIgnoreCase) ?? false))
            {
                documentViewModel.Recipients.Add(recipient);
            }
        });

        return documentViewModel;
    }

    public DocumentViewModel CreateFromDTO(GetOKContent documentStatusDto, IAccount account)
    {
        // OrderBy on a bool puts false first, so signers who are not the current user come before
        // the current user. Within each group, signers who have already signed come first.
        var recipients = documentStatusDto.Signers.Select(r => _recipientViewModelFactory.CreateFromDTO(r, account.EmailAddress))
            .OrderBy(rvm => rvm.IsCurrentUser)
            .ThenByDescending(rvm => rvm.SigningStatus == RecipientSigningStatus.Signed)
            .ToList();

        // Reviewers are appended after all signers, in DTO order and unsorted.
        recipients.AddRange(documentStatusDto.Reviewers.Select(r => _recipientViewModelFactory.CreateFromDTO(r, account.EmailAddress)));

        return new DocumentViewModel()
        {
            Document = _documentFactory.Make(documentStatusDto.Document),
            Recipients = new System.Collections.ObjectModel.ObservableCollection<RecipientViewModel>(recipients),
            File = new FileViewModel()
            {
                FileName = documentStatusDto.Document.Name,
                FileSize = (long)documentStatusDto.Document.Size,
                Pages = (int)documentStatusDto.Document.TotalPages,
                IsFileReady = true,
                IsFileSelected = true
            }
        };
    }
}
