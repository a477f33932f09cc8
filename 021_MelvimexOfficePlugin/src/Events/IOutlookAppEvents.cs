/*
 * Declares handlers for application-level Outlook events raised through Add-in Express. They cover
 * the inspector and explorer lifecycle, selection changes, new mail, item send, key presses, quit
 * and add-in shutdown. Inspector handlers also receive a folder name, and OnNewMailEx gets the
 * entry IDs of the new items as one string.
 */
namespace Melvimex.OfficePlugin.Events
{
    using AddinExpress.MSO;
    using System;

    public interface IOutlookAppEvents
    {
        void OnInspectorActivate(object sender, object inspector, string folderName);
        void OnInspectorDeactivate(object sender, object inspector, string folderName);
        void OnNewInspector(object sender, object inspector, string folderName);
        void OnInspectorClose(object sender, object inspector, string folderName);
        void OnExplorerActivate(object sender, object explorer);
        void OnExplorerInlineResponse(object sender, object itemObject);
        void OnExplorerClose(object sender, object explorer);
        void OnExplorerSelectionChange(object sender, object explorer);
        void OnNewMailEx(object sender, string entryIDCollection);
        void OnItemSend(object sender, ADXOlItemSendEventArgs eventArgs);
        void OnKeyDown(object sender, ADXKeyDownEventArgs eventArgs);
        void OnQuit(object sender, EventArgs eventArgs);
        /// <summary>
        /// Because the Obsolete flag is true, any call to this member or the next one is a compile
        /// error.
        /// </summary>
        [Obsolete("This event happens before the ApplicationHost is build so it can not be handled here in OutlookAppEvents.", true)]
        void OnAddinStartupComplete(object sender, EventArgs eventArgs);
        [Obsolete("This event happens before the ApplicationHost is build so it can not be handled here in OutlookAppEvents.", true)]
        void OnAddinInitialize(object sender, EventArgs eventArgs);
        void OnAddinBeginShutdown(object sender, EventArgs eventArgs);
        void OnAddinFinalize(object sender, EventArgs eventArgs);
    }
}
