using Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Reads addresses through a PropertyAccessor.
    /// </summary>
    public interface IPropertyAccessorUtils
    {
        string GetEmailAddress(PropertyAccessor pa);
    }
}
