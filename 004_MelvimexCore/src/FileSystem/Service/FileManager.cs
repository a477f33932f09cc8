/*
 * Wraps file deletion and stream copying behind IFileManager. Delete closes the file's stream
 * before deleting the path held in its Name, and logs any failure instead of rethrowing it. Save
 * copies the source stream into the destination from their current positions and then closes both
 * streams, so neither IFile can be used again afterwards.
 */
#region

using System.IO;
using System.Threading.Tasks;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Core.FileSystem.Model.Contracts;
using Melvimex.Core.FileSystem.Service.Contracts;

#endregion

namespace Melvimex.Core.FileSystem.Service
{
    public class FileManager : IFileManager
    {
        private readonly ILogger _logger;

        public FileManager(ILogger logger)
        {
            _logger = logger;
        }

        public void Delete(IFile file)
        {
            try
            {
                file.Stream.Close();
                File.Delete(file.Name);
            }
            catch (global::System.Exception e)
            {
                _logger.LogException(e, ELogLevel.Error);
            }
        }

        public async Task Save(IFile sourceFile, IFile destinationFile)
        {
            await sourceFile.Stream.CopyToAsync(destinationFile.Stream);

            sourceFile.Stream.Close();
            destinationFile.Stream.Close();
        }
    }
}
