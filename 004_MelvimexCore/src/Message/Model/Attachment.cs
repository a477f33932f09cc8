/*
 * Attachment record made of a file path plus an optional display name, MIME type and position. The
 * constructor sets all of them, and every property stays settable afterwards.
 */
using Melvimex.Core.Message.Model.Contracts;

namespace Melvimex.Core.Message.Model;

public class Attachment : IAttachment
{
    public string Path { get; set; }
    public string DisplayName { get; set; }
    public string MimeType { get; set; }
    public int? Position { get; set; }

    public Attachment(
        string path,
        string displayName = null,
        string mimeType = null,
        int? position = null)
    {
        Path = path;
        DisplayName = displayName;
        MimeType = mimeType;
        Position = position;
    }
}
