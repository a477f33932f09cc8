/*
 * Declares handlers for the events of a single Outlook item, together with the connect and
 * disconnect contract it inherits, so one object both attaches to an item and reacts to its
 * events. Handlers that take ADXCancelEventArgs belong to events that can be cancelled through
 * that argument. The others only report attachment, property, read or unload changes.
 */
namespace Melvimex.OfficePlugin.Events
{
    using AddinExpress.MSO;
    public interface IOutlookItemEvents : IOutlookItemEventsConnections
    {
        void ProcessAttachmentAdd(object attachment);
        void ProcessAttachmentRead(object attachment);
        void ProcessAttachmentRemove(object attachment);
        void ProcessBeforeAttachmentAdd(object attachment, ADXCancelEventArgs e);
        void ProcessBeforeAttachmentPreview(object attachment, ADXCancelEventArgs e);
        void ProcessBeforeAttachmentRead(object attachment, ADXCancelEventArgs e);
        void ProcessBeforeAttachmentSave(object attachment, ADXCancelEventArgs e);
        void ProcessBeforeAttachmentWriteToTempFile(object attachment, ADXCancelEventArgs e);
        void ProcessBeforeAutoSave(ADXCancelEventArgs e);
        void ProcessBeforeCheckNames(ADXCancelEventArgs e);
        void ProcessBeforeDelete(object item, ADXCancelEventArgs e);
        void ProcessClose(ADXCancelEventArgs e);
        void ProcessCustomAction(object action, object response, ADXCancelEventArgs e);
        /// <summary>
        /// Only the name of the changed custom property is passed, not its value.
        /// </summary>
        void ProcessCustomPropertyChange(string name);
        void ProcessForward(object forward, ADXCancelEventArgs e);
        void ProcessOpen(ADXCancelEventArgs e);
        void ProcessPropertyChange(string name);
        void ProcessRead();
        void ProcessReply(object response, ADXCancelEventArgs e);
        void ProcessReplyAll(object response, ADXCancelEventArgs e);
        void ProcessSend(ADXCancelEventArgs e);
        void ProcessUnload();
        void ProcessWrite(ADXCancelEventArgs e);
    }
}
