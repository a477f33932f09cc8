/*
 * Four logical combinators for case comparison: AND, OR, XOR and NOR.
 */
namespace Melvimex.Internal.WPF.Custom
{
  public enum ECaseCompare
  {
    AND,
    OR,
    XOR,
    NOR
  }
}
