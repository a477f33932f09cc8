/*
 * Recipient contract pairing a contact with its To, CC or BCC role.
 */
namespace Melvimex.Recipients;

public enum RecipientType
{
    /// <summary>
    /// To is set to 0, so CC follows as 1 and BCC as 2.
    /// </summary>
    To = 0,
    CC,
    BCC,
}

public interface IMelvimexRecipient
{
    IMelvimexContact GetContact();

    RecipientType RecipientType { get; set; }
}
