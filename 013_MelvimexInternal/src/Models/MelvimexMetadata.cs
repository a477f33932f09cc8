/*
 * Holds a named piece of metadata text with its conversation id. CreateFile writes that text to a
 * file called Name inside a new GUID-named folder under the temp path and returns the full path.
 */
using System;
using System.IO;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Models
{
    public class MelvimexMetadata : IMelvimexMetadata
    {
        public MelvimexMetadata(string name, string content, string conversationId)
        {
            Name = name;
            Content = content;
            ConversationId = conversationId;
        }

        public string Name { get; }
        public string Content { get; }
        public string ConversationId { get; }

        public string CreateFile()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(path);
            var fileName = Path.Combine(path, Name);

            using (var sw = File.CreateText(fileName))
            {
                sw.Write(Content);
            }

            // A zero-length file, as produced by a null or empty Content, is logged at debug level
            // and reported by returning string.Empty instead of a path. Callers must therefore
            // check for an empty result.
            if (new FileInfo(fileName).Length == 0)
            {
                MelvimexCore.Get<ILogger>()
                    .LogMessage("Creating MelvimexMetadata failed failed. File is empty", ELogLevel.Debug);
                return string.Empty;
            }

            return fileName;
        }
    }
}
