namespace Melvimex.OfficePlugin.Models
{
    /// <summary>
    /// A property read from a mail: its name and value.
    /// </summary>
    public class MailProperty
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
