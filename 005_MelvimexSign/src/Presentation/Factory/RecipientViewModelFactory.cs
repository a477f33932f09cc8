/*
 * Builds RecipientViewModel objects from three sources: an address-book recipient, the sending
 * account, and a recipient DTO. The first two give the new entry the next signing order after
 * those in the supplied list, held at 99. The DTO path maps role, signing status, and whether the
 * entry is the current user. Only the sender path sets IsCurrentUser to true; the recipient path
 * always sets it false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Communication.Sign.Models;
using Melvimex.Mail;
using Melvimex.Recipients;
using Melvimex.Sign.Presentation.Factory.Contracts;
using Melvimex.Sign.Presentation.ViewModel;
namespace Melvimex.Sign.Presentation.Factory
{
    public class RecipientViewModelFactory : IRecipientViewModelFactory
    {
        /// <summary>
        /// The allowed signing order runs from 1 to 99; CalculateSigningOrder applies these bounds
        /// with literal values.
        /// </summary>
        private const int MinAllowedSigningOrder = 1;
        private const int MaxAllowedSigningOrder = 99;

        /// <summary>
        /// A To recipient becomes Signer, and every other type, including CC and BCC, becomes
        /// Reviewer. CanSign is false only for CC, so a BCC reviewer still has CanSign true.
        /// </summary>
        public RecipientViewModel CreateFromRecipient(IMelvimexRecipient newRecipient, IEnumerable<RecipientViewModel> recipients)
        {
            RecipientViewModel recipientViewModel1 = new RecipientViewModel();
            RecipientViewModel recipientViewModel2 = recipientViewModel1;
            recipientViewModel2.Email = newRecipient.GetContact().EmailAddress.Canonical;
            RecipientViewModel recipientViewModel3 = recipientViewModel1;
            recipientViewModel3.Type = newRecipient.RecipientType != Melvimex.Recipients.RecipientType.To
          ? (newRecipient.RecipientType != Melvimex.Recipients.RecipientType.BCC && newRecipient.RecipientType != Melvimex.Recipients.RecipientType.CC ? ViewModel.RecipientType.Reviewer : ViewModel.RecipientType.Reviewer)
          : ViewModel.RecipientType.Signer;
            // ToList gives CalculateSigningOrder its own list to scan; a null list passes through
            // as null and yields order 1.
            recipientViewModel1.SigningOrder = this.CalculateSigningOrder(recipients != null ? recipients.ToList<RecipientViewModel>() : (List<RecipientViewModel>)null);
            recipientViewModel1.CanSign = newRecipient.RecipientType != Melvimex.Recipients.RecipientType.CC;
            recipientViewModel1.IsCurrentUser = false;
            return recipientViewModel1;
        }

        /// <summary>
        /// The sender is always a Reviewer that can sign and is marked as the current user, which
        /// DocumentControl.ShowSigningOrder uses to tell the sender apart from others.
        /// </summary>
        public RecipientViewModel CreateFromSender(
          Melvimex.Accounts.IAccount account,
          IEnumerable<RecipientViewModel> recipients)
        {
            return new RecipientViewModel()
            {
                Email = account.EmailAddress.Canonical,
                Type = ViewModel.RecipientType.Reviewer,
                SigningOrder = this.CalculateSigningOrder(recipients != null ? recipients.ToList<RecipientViewModel>() : (List<RecipientViewModel>)null),
                CanSign = true,
                IsCurrentUser = true
            };
        }

        /// <summary>
        /// Returns null for a null record. Role Signer maps to Signer and any other role to
        /// Reviewer; CanSign is true only while the status is ToSign.
        /// </summary>
        public RecipientViewModel CreateFromDTO(
          Melvimex.Communication.Sign.Models.DocumentRecipient documentRecipient,
          EmailAddress currentUserEmail)
        {
            RecipientViewModel recipientViewModel1;
            if (documentRecipient == null)
            {
                recipientViewModel1 = (RecipientViewModel)null;
            }
            else
            {
                RecipientViewModel recipientViewModel2 = new RecipientViewModel();
                recipientViewModel2.Email = documentRecipient.Email;
                RecipientViewModel recipientViewModel3 = recipientViewModel2;
                recipientViewModel3.Type = documentRecipient.Role != EDocumentRecipientRole.Signer ? ViewModel.RecipientType.Reviewer : ViewModel.RecipientType.Signer;
                recipientViewModel2.CanSign = documentRecipient.SigningStatus == EDocumentRecipientSigningStatus.ToSign;
                RecipientViewModel recipientViewModel4 = recipientViewModel2;
                // Each known status is copied one to one; any status not listed falls back to
                // Waiting.
                switch (documentRecipient.SigningStatus)
                {
                    case EDocumentRecipientSigningStatus.ToSign:
                        recipientViewModel4.SigningStatus = RecipientSigningStatus.ToSign;
                        break;
                    case EDocumentRecipientSigningStatus.Declined:
                        recipientViewModel4.SigningStatus = RecipientSigningStatus.Declined;
                        break;
                    case EDocumentRecipientSigningStatus.Signed:
                        recipientViewModel4.SigningStatus = RecipientSigningStatus.Signed;
                        break;
                    case EDocumentRecipientSigningStatus.SignesNext:
                        recipientViewModel4.SigningStatus = RecipientSigningStatus.SignesNext;
                        break;
                    case EDocumentRecipientSigningStatus.CannotSign:
                        recipientViewModel4.SigningStatus = RecipientSigningStatus.CannotSign;
                        break;
                    case EDocumentRecipientSigningStatus.CannotReceiveCopy:
                        recipientViewModel4.SigningStatus = RecipientSigningStatus.CannotReceiveCopy;
                        break;
                    case EDocumentRecipientSigningStatus.ReceivesCopy:
                        recipientViewModel4.SigningStatus = RecipientSigningStatus.ReceivesCopy;
                        break;
                    case EDocumentRecipientSigningStatus.ReceivedCopy:
                        recipientViewModel4.SigningStatus = RecipientSigningStatus.ReceivedCopy;
                        break;
                    default:
                        recipientViewModel4.SigningStatus = RecipientSigningStatus.Waiting;
                        break;
                }
                // Compares the record's email with the current user's canonical address, ignoring
                // case, so a differently cased copy of the same address still counts as the
                // current user.
                recipientViewModel2.IsCurrentUser = documentRecipient.Email.Equals(currentUserEmail.Canonical, StringComparison.OrdinalIgnoreCase);
                recipientViewModel1 = recipientViewModel2;
            }
            return recipientViewModel1;
        }

        /// <summary>
        /// Returns 1 for a null or empty list, otherwise the highest existing order plus one, held
        /// at 99. For example, orders 1, 2 and 4 give 5, and a list already holding 99 gives 99
        /// again. If every order is null, Max returns null and so does the result.
        /// </summary>
        private int? CalculateSigningOrder(List<RecipientViewModel> recipients)
        {
            int? nullable;
            if (recipients == null || recipients.Count == 0)
            {
                nullable = new int?(1);
            }
            else
            {
                int? highestSigningOrder = Enumerable.Max<RecipientViewModel>((IEnumerable<RecipientViewModel>)recipients, (Func<RecipientViewModel, int?>)(rec => rec.SigningOrder));
                nullable = !(highestSigningOrder.GetValueOrDefault() == 99 & highestSigningOrder.HasValue) ? (!highestSigningOrder.HasValue ? new int?() : new int?(highestSigningOrder.GetValueOrDefault() + 1)) : new int?(99);
            }
            return nullable;
        }
    }
}
