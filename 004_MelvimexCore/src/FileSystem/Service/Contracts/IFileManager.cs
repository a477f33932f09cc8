/*
 * Contract for deleting a file and asynchronously saving a source file to a destination file.
 */
using System.Threading.Tasks;
using Melvimex.Core.FileSystem.Model.Contracts;

namespace Melvimex.Core.FileSystem.Service.Contracts
{
    public interface IFileManager
    {
        void Delete(IFile file);

        Task Save(IFile sourceFile, IFile destinationFile);
    }
}
