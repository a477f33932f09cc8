/*
 * Value kinds a general setting can have, with Other for anything else.
 */
namespace Melvimex.Internal.WPF.Dialogs
{
  public enum EGeneralSettingType
  {
    Boolean,
    Integer,
    String,
    Enumeration,
    Other
  }
}
