/*
 * Declares the analytics logging calls for button clicks, document lifecycle events, downloads and
 * recipient changes. Apart from the button click, each call takes the affected item together with
 * the whole collection it belongs to and the account. An implementation can therefore report both
 * the single item and its surrounding context.
 */
using System.Collections.Generic;
using Melvimex.Analytics.Models.Com.Melvimex;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Analytics.Logger.Contracts
{
	public interface IAnalyticsLoggerWrapper
	{
		void LogButtonClicked(string buttonId, Accounts.IAccount account);
		void LogDocumentAdded(Document.Model.Document document, IEnumerable<Document.Model.Document> documents, Accounts.IAccount account);
		void LogDocumentRemoved(Document.Model.Document document, IEnumerable<Document.Model.Document> documents, Accounts.IAccount account);
		void LogDocumentSigningDeclined(Document.Model.Document document, IEnumerable<Document.Model.Document> documents, Accounts.IAccount account);
		void LogDocumentSigned(Document.Model.Document document, IEnumerable<Document.Model.Document> documents, Accounts.IAccount account);
		/// <summary>
		/// Download events take document view models, while the add, remove, decline and sign
		/// events above take document models.
		/// </summary>
		void LogDocumentDownloadedOriginal(DocumentViewModel document, IEnumerable<DocumentViewModel> documents, Accounts.IAccount account);
		void LogDocumentDownloadedSigned(DocumentViewModel document, IEnumerable<DocumentViewModel> documents, Accounts.IAccount account);
		void LogDocumentDownloadedAudit(DocumentViewModel document, IEnumerable<DocumentViewModel> documents, Accounts.IAccount account);
		/// <summary>
		/// The new recipients arrive as IMelvimexRecipient and the previous ones as
		/// RecipientViewModel, so the two sides have different types.
		/// </summary>
		void LogRecipientsChanged(IEnumerable<Recipients.IMelvimexRecipient> recipients, IEnumerable<RecipientViewModel> oldRecipients, IEnumerable<Document.Model.Document> documents, Accounts.IAccount account);
		/// <summary>
		/// The recipient's email and guid are passed separately from the recipient view model,
		/// together with the role it was updated to.
		/// </summary>
		void LogRecipientRoleUpdated(RecipientViewModel recipient, IEnumerable<RecipientViewModel> recipients, IEnumerable<Document.Model.Document> documents, string recipientEmail, string recipientGuid, SignRecipientRoleUpdated.EUpdatedRole updatedRole, Accounts.IAccount account);
	}
}
