using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication.Sign.Resources.Document.Id;

namespace Melvimex.Sign.Document.Service.Contracts
{
	/// <summary>
	/// Service that calls the api/document/:id with GET, to get information about a Melvimex Sign Document.
	/// </summary>
	public interface IDocumentRetrievalService
	{
		/// <summary>
		/// The document is identified by its uuid string.
		/// </summary>
		Task<GetOKContent> Get(string uuid, IAccount account);
	}
}
