/*
 * Abstraction of a file as a name plus a stream of its content.
 */
using System.IO;

namespace Melvimex.Core.FileSystem.Model.Contracts
{
    public interface IFile
    {
        Stream Stream { get; }

        string Name { get; }
    }
}
