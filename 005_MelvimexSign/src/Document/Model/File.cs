/*
 * Pairs an open stream with a file name; it keeps the stream reference as given and never disposes
 * it.
 */
using System.IO;
using Melvimex.Core.FileSystem.Model.Contracts;

namespace Melvimex.Sign.Document.Model
{
    public class File : IFile
    {
        public Stream Stream { get; }

        public string Name { get; }

        public File(Stream stream, string name)
        {
            Stream = stream;
            Name = name;
        }
    }
}
