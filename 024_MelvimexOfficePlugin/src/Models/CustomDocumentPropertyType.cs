/*
 * Names five value kinds for custom document properties: yes/no, text, date-time, integer and
 * double.
 */
namespace Melvimex.OfficePlugin.Models
{
    internal enum CustomDocumentPropertyType
    {
        YesNo,
        Text,
        DateTime,
        NumberInteger,
        NumberDouble
    }
}
