using Microsoft.Office.Interop.Outlook;

namespace Melvimex.OfficePlugin.Models.Mapi
{
    /// <summary>
    /// Reads and writes named MAPI properties of a mail through its PropertyAccessor.
    /// </summary>
    internal static class MapiPropertyUtils
    {
        /// <summary>
        /// Null when the mail does not have the property (PropertyAccessor throws for a missing one)
        /// or its value is empty.
        /// </summary>
        internal static MapiProperty GetMapiProperty(MailItem mailItem, MapiPropertyDefinition definition)
        {
            try
            {
                var value = mailItem.PropertyAccessor.GetProperty(definition.Schema) as string;
                return string.IsNullOrEmpty(value)
                    ? null
                    : new MapiProperty { MapiPropertyDefinition = definition, Value = value };
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        internal static void SetMapiProperty(MailItem mailItem, MapiProperty property)
        {
            mailItem.PropertyAccessor.SetProperty(property.MapiPropertyDefinition.Schema, property.Value);
        }
    }
}
