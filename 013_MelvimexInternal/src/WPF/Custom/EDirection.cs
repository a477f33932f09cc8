/*
 * Four flow directions, covering both senses on the vertical and horizontal axes.
 */
namespace Melvimex.Internal.WPF.Custom
{
  public enum EDirection
  {
    TopToBottom,
    BottomToTop,
    LeftToRight,
    RightToLeft,
  }
}
