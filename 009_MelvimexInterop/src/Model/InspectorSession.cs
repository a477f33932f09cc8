/*
 * Ties one Outlook inspector window to an id and an activity state, and releases the inspector COM
 * object when finalized.
 */
using Microsoft.Office.Interop.Outlook;
using Melvimex.Interop.Model.Contracts;

namespace Melvimex.Interop.Model;

public class InspectorSession : IInspectorSession
{
    private readonly Microsoft.Office.Interop.Outlook.Inspector _inspector;

    public int Id { get; }
    public bool Active { get; internal set; }
    public bool HasDraftChanged { get; set; }
    public bool IsDraftSaved { get; set; }
    /// <summary>
    /// Builds a new MailItem wrapper on each read. The wrapper holds null when the inspector's
    /// current item is not a mail item.
    /// </summary>
    public IMailItem? MailItem => new MailItem(this, _inspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem);

    public InspectorSession(int hashCode, Microsoft.Office.Interop.Outlook.Inspector inspector)
    {
        Id         = hashCode;
        _inspector = inspector;
    }

    ~InspectorSession()
    {
        if (_inspector != null)
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(_inspector);
        }
    }
}
