/*
 * Represents a mail recipient that is either backed by an Outlook recipient or built from an email
 * and a type. For COM-backed instances the email comes from a MAPI property read, with a fallback
 * to Address. The type is cast from the COM value.
 */
using System.Runtime.InteropServices;
using Melvimex.Common;
using Melvimex.Common.Types;
using Melvimex.Interop.Model.Contracts;

namespace Melvimex.Interop.Model;

public class Recipient : IRecipient
{
    private readonly Microsoft.Office.Interop.Outlook.Recipient? _recipient;
    private readonly string?                                     _email;
    private readonly OutlookRecipientType                       _type;

    public string? Email => GetEmail() ?? _email;
    /// <summary>
    /// The COM Type is a non-nullable int, so this check only tells a present recipient from a
    /// missing one.
    /// </summary>
    public OutlookRecipientType Type => _recipient?.Type != null ? (OutlookRecipientType)_recipient.Type : _type;

    public Recipient(Microsoft.Office.Interop.Outlook.Recipient recipient)
    {
        _recipient = recipient;
    }

    public Recipient(string email, OutlookRecipientType type)
    {
        _email = email;
        _type  = type;
    }

    ~Recipient()
    {
        if (_recipient != null)
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(_recipient);
        }
    }

    private string? GetEmail()
    {
        // Without a COM recipient or an address this returns null, and Email then falls back to
        // the stored value.
        if (_recipient?.Address == null)
        {
            return null;
        }

        try
        {
            return _recipient.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E") as string ?? _recipient.Address;
        }
        catch (COMException ex)
        {
            // After logging, Email falls back to the stored email, which is null for COM-backed
            // instances.
            MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex, ELogLevel.Verbose);
            return null;
        }
    }
}
