/*
 * Broad file categories, with Unknown as the zero value and Folder included.
 */
using Melvimex.Common;
using Melvimex.Mail;

namespace Melvimex.Internal.WPF.Wrappers
{
  public enum EFileType
  {
    Unknown,
    Document,
    Image,
    Video,
    Folder
  }
}
