/*
 * Represents a mail attachment that is either backed by an Outlook attachment object or built from
 * plain values. Each property prefers the COM value. It falls back to the constructor value when
 * there is no COM object or the COM value is null. The COM object is released on finalization.
 */
using System.Runtime.InteropServices;
using Melvimex.Common;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Interop.Model.Contracts;

namespace Melvimex.Interop.Model;

public class Attachment : IAttachment
{
    private readonly string? _path;
    private readonly string? _displayName;
    private readonly string? _mimeType;
    private readonly int? _position;
    private readonly Microsoft.Office.Interop.Outlook.Attachment _attachment;

    public string Path => _attachment?.PathName ?? _path;
    public string DisplayName => _attachment?.DisplayName ?? _displayName;
    public string? MimeType => GetMimeType();
    public int? Position => _attachment?.Position ?? _position;

    public Attachment(Microsoft.Office.Interop.Outlook.Attachment attachment)
    {
        _attachment = attachment;
    }

    public Attachment(string? path, string? displayName = null, string? mimeType = null, int? position = null)
    {
        _path        = path;
        _displayName = displayName;
        _mimeType    = mimeType;
        _position    = position;
    }

    ~Attachment()
    {
        if (_attachment != null)
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(_attachment);
        }
    }

    private string? GetMimeType()
    {
        if (_attachment == null)
        {
            return _mimeType;
        }

        try
        {
            // Reads the attachment MIME tag through the property accessor. A null or non-string
            // result falls back to the stored MIME type, which is null for COM-backed instances.
            var mimeTypePropertyValue = _attachment?.PropertyAccessor.GetProperty(ApplicationConstants.Mapi.GetPropURI(EMAPITags.PR_ATTACH_MIME_TAG));
            return mimeTypePropertyValue as string ?? _mimeType;
        }
        catch (COMException ex)
        {
            // A COM failure is logged at verbose level and yields null.
            MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex, ELogLevel.Verbose);
            return null;
        }
    }
}
