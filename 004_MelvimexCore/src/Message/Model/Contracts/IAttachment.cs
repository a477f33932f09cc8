/*
 * Read-only attachment data: path, optional position, display name and MIME type.
 */
namespace Melvimex.Core.Message.Model.Contracts
{
    public interface IAttachment
    {
        string Path { get; }

        int? Position { get; }

        string DisplayName { get; }

        string MimeType { get; }
    }
}
