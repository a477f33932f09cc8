/*
 * Builds recipient view models from three sources: a server-side recipient DTO, the sending
 * account, or a newly added mail recipient.
 */
using System.Collections.Generic;
using Melvimex.Mail;
using Melvimex.Recipients;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.Factory.Contracts
{
	/// <summary>
	/// Factory for constructing <see cref="RecipientViewModel"/> instances.
	/// </summary>
	public interface IRecipientViewModelFactory
	{
		/// <summary>
		/// The current user's email is passed alongside the DTO, so the conversion has the user at
		/// hand.
		/// </summary>
		RecipientViewModel CreateFromDTO(Communication.Sign.Models.DocumentRecipient documentRecipient, EmailAddress currentUserEmail);
		/// <summary>
		/// Both this call and CreateFromRecipient receive the recipient view models already built,
		/// alongside the new source.
		/// </summary>
		RecipientViewModel CreateFromSender(Accounts.IAccount account, IEnumerable<RecipientViewModel> recipients);
		RecipientViewModel CreateFromRecipient(IMelvimexRecipient newRecipient, IEnumerable<RecipientViewModel> recipients);
	}
}
