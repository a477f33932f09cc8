/*
 * Pairs a file name with a stream holding that file's content.
 */
using System.IO;

namespace Melvimex.Communication.Api.Base
{
    public class FileParameter
    {
        public string FileName { get; set; }
        public Stream FileStream { get; set; }
    }
}
