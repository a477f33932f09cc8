using Melvimex.Messages;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.Factory.Contracts
{
	/// <summary>
	/// Factory for constructing <see cref="DocumentViewModel"/> instances.
	/// </summary>
	public interface IDocumentViewModelFactory
	{
		/// <summary>
		/// Create a new <see cref="DocumentViewModel"/> instance.
		/// </summary>
		/// <param name="melvimexDraftMessage">The Melvimex message instance to retrieve information from.</param>
		/// <returns>Instance of <see cref="DocumentViewModel"/>.</returns>
		DocumentViewModel CreateDefault(IMelvimexDraftMessage melvimexDraftMessage);

		/// <summary>
		/// Create a new <see cref="DocumentViewModel"/> instance.
		/// </summary>
		DocumentViewModel CreateFromDTO(Communication.Sign.Resources.Document.Id.GetOKContent documentStatusDto, Accounts.IAccount account);
	}
}
