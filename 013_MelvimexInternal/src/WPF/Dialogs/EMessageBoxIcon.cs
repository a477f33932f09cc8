/*
 * Icon choice for a message box. None is the zero value.
 */
namespace Melvimex.Internal.WPF.Dialogs
{
  public enum EMessageBoxIcon
  {
    None,
    Error,
    Warning,
    Information
  }
}
