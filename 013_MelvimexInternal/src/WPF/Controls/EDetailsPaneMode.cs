/*
 * Which kind of item a details pane shows: a conversation, a message or a file.
 */
namespace Melvimex.Internal.WPF.Controls
{
  public enum EDetailsPaneMode
  {
    Conversation,
    Message,
    File
  }
}
