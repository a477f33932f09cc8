/*
 * Contract for turning a data stream into an IAttachment; the display name, MIME type and position
 * are optional and default to null.
 */
using System.IO;
using Melvimex.Core.Message.Model.Contracts;

namespace Melvimex.Core.Message.Builder.Contracts
{
    public interface IAttachmentBuilder
    {
        IAttachment Build(Stream data, string displayName = null, string mimeType = null, int? position = null);
    }
}
