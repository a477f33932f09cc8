using Redemption;

namespace Melvimex.OfficePlugin.Models
{
    /// <summary>
    /// A user property to write on a mail the add-in creates through Redemption.
    /// </summary>
    public class MailUserProperty
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public rdoUserPropertyType Type { get; set; } = rdoUserPropertyType.olText;

        /// <summary>
        /// The form IUserPropertyStore.Set takes for a Redemption mail.
        /// </summary>
        public (string PropertyName, object PropertyValue, rdoUserPropertyType PropertyType) ToRdoTuple()
            => (Name, Value, Type);
    }
}
