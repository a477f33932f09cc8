/*
 * Metadata with a name, content and conversation id. CreateFile returns a string.
 */
namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexMetadata
  {
    string Name { get; }
    string Content { get; }
    string ConversationId { get; }

    string CreateFile();
  }
}
