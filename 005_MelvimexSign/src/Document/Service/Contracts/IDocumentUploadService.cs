using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Core.FileSystem.Model.Contracts;
using Melvimex.Sign.Document.Model;

namespace Melvimex.Sign.Document.Service.Contracts
{
	/// <summary>
	/// Service that uploads files to Melvimex Sign.
	/// </summary>
	public interface IDocumentUploadService
	{
		/// <summary>
		/// Uploads a local file and returns the server-side document model created for it.
		/// </summary>
		Task<Model.Document> UploadDocument(IFile file, IAccount account);
	}
}
