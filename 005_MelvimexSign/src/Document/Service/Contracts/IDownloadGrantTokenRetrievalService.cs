using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Core.Message.Model.Contracts;

namespace Melvimex.Sign.Document.Service.Contracts
{
	public interface IDownloadGrantTokenRetrievalService
	{
		/// <summary>
		/// Retrieves the download grant token needed for downloading files.
		/// </summary>
		/// <param name="access">Access of the message the token belongs to.</param>
		/// <param name="account">Account used for making the request.</param>
		Task<string> RetrieveDownloadGrantToken(IAccess access, IAccount account);
	}
}
