/*
 * Receives Outlook application and add-in events forwarded by Add-in Express, and for almost all
 * of them only writes a log line. Explorer selection change is the one handler with real work. It
 * records in the shared application state whether the explorer shows a mail folder. When the first
 * selected item is a MailItem whose EntryID differs from the last one seen, it calls the explorer
 * operations facade and stores that EntryID. It releases the COM Selection in every path. The two
 * handlers for events raised before the host exists throw NotSupportedException.
 */
using AddinExpress.MSO;
using System;
using Melvimex.OfficePlugin.Legacy;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Office.Interop;
using Melvimex.OfficePlugin.Logging;
using Microsoft.Extensions.Logging;

namespace Melvimex.OfficePlugin.Events
{
    /* This class consists mainly out of eventhandlers for outlook application events.
       Events are handled by AddinExpress and given to this class for further handling.
       For this reason the methods described in this class do not get a reference of outlook application.

         AddinExpress.MSO.ADXAddinModule._AppOutlook_Event_MAPILogon
         AddinExpress.MSO.ADXAddinModule._AppOutlook_Event_MAPILogonComplete
         AddinExpress.MSO.ADXAddinModule._AppOutlook_Event_ItemSend
         AddinExpress.MSO.ADXAddinModule._AppOutlook_Event_NewMailEx
    */
    internal class OutlookAppEvents : IOutlookAppEvents
    {
        private readonly IExplorerOperationsFacade _explorerOperationsFacade;
        /// <summary>
        /// Releases the COM Selection object that OnExplorerSelectionChange fetches.
        /// </summary>
        private readonly IComObjectReleaser _releaser;
        private readonly IApplicationState _applicationState;
        private readonly ILogger<OutlookAppEvents> _logger;

        /// <summary>
        /// EntryID of the last MailItem for which OnExplorerSelectionChange tried the facade call.
        /// It is compared with each new selection so that repeats are skipped.
        /// </summary>
        private string _explorerSelectedEntryId = string.Empty;

        public OutlookAppEvents(IExplorerOperationsFacade explorerOperationsFacade,
            IComObjectReleaser releaser,
            IApplicationState applicationState,
            ILogger<OutlookAppEvents> logger)
        {
            _explorerOperationsFacade = explorerOperationsFacade;
            _releaser = releaser;
            _applicationState = applicationState;
            _logger = logger;
        }

        public void OnAddinBeginShutdown(object sender, EventArgs eventArgs)
        {
            _logger.LogInformation("Begin shutdown.");
        }

        public void OnAddinFinalize(object sender, EventArgs eventArgs)
        {
            _logger.LogInformation("Addin finalize.");
        }

        /// <summary>
        /// The true flag makes any direct compile-time call a build error. The body still throws if
        /// the member is reached some other way, for instance through IOutlookAppEvents.
        /// </summary>
        [Obsolete("This event happens before the ApplicationHost is build so it can not be handled here in OutlookAppEvents.", true)]
        public void OnAddinInitialize(object sender, EventArgs eventArgs)
        {
            throw new NotSupportedException(
                $"This event happens before the ApplicationHost is build so it can not be handled here in OutlookAppEvents.");
        }

        [Obsolete("This event happens before the ApplicationHost is build so it can not be handled here in OutlookAppEvents.", true)]
        public void OnAddinStartupComplete(object sender, EventArgs eventArgs)
        {
            throw new NotSupportedException(
                $"This event happens before the ApplicationHost is build so it can not be handled here in OutlookAppEvents.");
        }

        public void OnExplorerActivate(object sender, object explorer)
        {
            _logger.LogTrace("Explorer activate.");
        }

        public void OnExplorerClose(object sender, object explorer)
        {
            _logger.LogTrace("Explorer close.");
        }

        public void OnExplorerInlineResponse(object sender, object itemObject)
        {
            _logger.LogInformation("Explorer inline response.");
        }

        public void OnExplorerSelectionChange(object sender, object explorer)
        {
            _logger.LogTrace("Explorer selection change.");

            // A sender that is not an Explorer, or a folder whose default item type is not mail
            // (for example a calendar), turns the mail view off and stops here. A null
            // CurrentFolder makes the comparison false, so it counts as non-mail as well.
            if (!(explorer is Explorer outlookExplorer && outlookExplorer?.CurrentFolder?.DefaultItemType == OlItemType.olMailItem))
            {
                _applicationState.Value.IsMailViewEnabled = false;
                return;
            }

            // Declared outside the try so that the finally block can release whatever Selection
            // was fetched, including on the early returns and on exceptions.
            Selection selection = null;
            try
            {
                _applicationState.Value.IsMailViewEnabled = true;

                selection = outlookExplorer.Selection;

                // An empty selection returns without touching _explorerSelectedEntryId.
                if (selection == null || selection.Count < 1)
                {
                    return;
                }

                // Outlook collections are 1-based, so index 1 is the first selected item. With
                // several items selected, only this first one is considered.
                var selectionItem = selection[1];

                // MailItem already has a connection to class OutlookItemEvents,
                // so change the reference to MailItem only when the item is selected
                if (selectionItem is MailItem mailItem)
                {
                    var selectedEntryId = mailItem.EntryID;

                    // Example: the user selects mail A, then clicks empty space (count 0, early
                    // return), then clicks A again. The second event carries A's stored id, so
                    // only the first event reaches the facade.
                    if (_explorerSelectedEntryId == selectedEntryId)
                    {
                        _logger.LogTrace($"Explorer selection with entryId {_explorerSelectedEntryId} was deselected. No action taken.");
                        return;
                    }

                    _logger.LogTrace($"Explorer selection changed from entryId {_explorerSelectedEntryId} to entryId {selectedEntryId}.");

                    // TryExecute swallows facade failures, so the EntryID below is stored anyway
                    // and the same mail is not retried on its next selection event.
                    TryExecute(() =>
                    {
                        if (explorer is Explorer)
                        {
                            _explorerOperationsFacade.OnExplorerSelectionChange();
                        }
                    });

                    _explorerSelectedEntryId = selectedEntryId;
                }
            }
            catch (Exception exception)
            {
                // Errors from reading the selection or the EntryID are logged as warnings and do
                // not propagate to Add-in Express.
                _logger.LogWarning(exception, exception.Message);
            }
            finally
            {
                _releaser.TryRelease(selection);
            }
        }

        public void OnInspectorActivate(object sender, object inspector, string folderName)
        {
            _logger.LogTrace("Inspector activate.");
        }

        public void OnInspectorDeactivate(object sender, object explorer, string folderName)
        {
            _logger.LogTrace("Inspector deactivate.");
        }

        public void OnInspectorClose(object sender, object inspector, string folderName)
        {
            _logger.LogTrace("Inspector close.");
        }

        public void OnItemSend(object sender, ADXOlItemSendEventArgs eventArgs)
        {
            _logger.LogInformation("Item send.");
        }

        public void OnKeyDown(object sender, ADXKeyDownEventArgs eventArgs)
        {
            _logger.LogTrace("Key down.");
        }

        public void OnNewInspector(object sender, object inspector, string folderName)
        {
            _logger.LogTrace("New inspector.");
        }

        public void OnNewMailEx(object sender, string entryIDCollection)
        {
            _logger.LogTrace("New mail.");
        }

        public void OnQuit(object sender, EventArgs eventArgs)
        {
            _logger.LogInformation("Quit.");
        }

        /// <summary>
        /// Runs the action and reports success as a bool, logging any exception at error level
        /// instead of rethrowing it. OnExplorerSelectionChange, its one caller here, ignores the
        /// result.
        /// </summary>
        private bool TryExecute(Action call)
        {
            try
            {
                call();
                return true;
            }
            catch (Exception e)
            {
                _logger.LogError(e);
            }

            return false;
        }
    }
}
