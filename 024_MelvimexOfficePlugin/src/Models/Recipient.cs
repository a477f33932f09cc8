using System.Collections.Generic;

namespace Melvimex.OfficePlugin.Models
{
    /// <summary>
    /// A recipient of a mail the add-in writes itself (the copy placed in the sent items): its
    /// address, display name and MAPI recipient type (see MapiRecipientType). SmtpAddresses holds the
    /// SMTP addresses behind an address that is not SMTP itself, such as an Exchange entry.
    /// </summary>
    public class Recipient
    {
        public Recipient(string address, string name, int type)
        {
            Address = address;
            Name = name;
            Type = type;
        }

        public string Address { get; set; }

        public string Name { get; set; }

        public int Type { get; set; }

        public IEnumerable<string> SmtpAddresses { get; set; } = new List<string>();
    }

    /// <summary>
    /// MAPI's recipient types (MAPI_TO, MAPI_CC, MAPI_BCC).
    /// </summary>
    public static class MapiRecipientType
    {
        public const int MapiTo = 1;
        public const int MapiCc = 2;
        public const int MapiBcc = 3;
    }
}
