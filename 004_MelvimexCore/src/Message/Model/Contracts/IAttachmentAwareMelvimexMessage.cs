/*
 * A message that accepts attachments as objects and removes them by name.
 */
namespace Melvimex.Core.Message.Model.Contracts
{
    public interface IAttachmentAwareMelvimexMessage
    {
        void AddFile(IAttachment attachment);

        void RemoveFile(string attachmentName);
    }
}
