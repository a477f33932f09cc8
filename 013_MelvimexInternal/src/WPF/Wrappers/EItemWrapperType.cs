/*
 * Separates wrapped items that are messages from those that are events.
 */
namespace Melvimex.Internal.WPF.Wrappers
{
  public enum EItemWrapperType
  {
    Message,
    Event
  }
}
