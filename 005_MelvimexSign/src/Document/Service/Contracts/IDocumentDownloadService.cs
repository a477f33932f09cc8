/*
 * Declares asynchronous downloads of a document's original file, its report and its signed file.
 * Each call takes the account and a download grant token and returns a File.
 */
using System.Threading.Tasks;
using Melvimex.Sign.Document.Model;

namespace Melvimex.Sign.Document.Service.Contracts
{
	public interface IDocumentDownloadService
	{
		Task<File> DownloadOriginalDocument(Model.Document document, Accounts.IAccount account, string downloadGrantToken);
		Task<File> DownloadReport(Model.Document document, Accounts.IAccount account, string downloadGrantToken);
		Task<File> DownloadSignedDocument(Model.Document document, Accounts.IAccount account, string downloadGrantToken);
	}
}
