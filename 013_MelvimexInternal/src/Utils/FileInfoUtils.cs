using System.Collections.Generic;
using System.IO;

namespace Melvimex.Internal.Utils
{
    public static class FileInfoUtils
    {
        /// <summary>
        /// The path itself when no file or folder stands there and it is not among the names already
        /// taken; otherwise the first free "name (n).ext" beside it, n counting from 1.
        /// </summary>
        public static string GenerateUniqueFileName(string path, ISet<string> takenFileNames = null)
        {
            string folder = Path.GetDirectoryName(path) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);

            string candidate = path;
            for (int i = 1; IsTaken(candidate, takenFileNames); i++)
            {
                candidate = Path.Combine(folder, $"{name} ({i}){extension}");
            }

            return candidate;
        }

        private static bool IsTaken(string path, ISet<string> takenFileNames)
        {
            return File.Exists(path) || Directory.Exists(path) || (takenFileNames?.Contains(path) ?? false);
        }
    }
}
