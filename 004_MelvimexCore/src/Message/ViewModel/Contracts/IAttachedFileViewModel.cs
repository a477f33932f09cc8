/*
 * An attached file in a view: its MIME type and an asynchronous download into a MemoryStream.
 */
using System.IO;
using System.Threading.Tasks;

namespace Melvimex.Core.Message.ViewModel.Contracts
{
    public interface IAttachedFileViewModel
    {
        string MimeType { get; }

        Task<MemoryStream> Download();
    }
}
