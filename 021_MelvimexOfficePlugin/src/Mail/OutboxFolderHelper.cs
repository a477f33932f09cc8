/*
 * Decides whether the folder shown in an Outlook explorer is the outbox of its store. Answers are
 * cached in shared application state as (entry ID, is-outbox) pairs. IsOutboxFolderSelected passes
 * the explorer's current folder to IsOutboxFolder, which returns a cached answer when there is
 * one. Otherwise it reads the folder's store, looks up that store's default outbox entry ID and
 * records both that ID and the current folder. Public-folder stores and stores listed in the
 * MailboxesWithoutOutboxRights setting are not queried for an outbox. Every error is logged and
 * counts as "not the outbox".
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using Melvimex.Configuration;
using Melvimex.Office.Interop;
using Melvimex.Office.Interop.Mail;

namespace Melvimex.OfficePlugin.Mail;

internal class OutboxFolderHelper : IOutboxFolderHelper
{
    private readonly IComObjectReleaser _releaser;
    private readonly IEmailAddressUtilities _emailAddressUtilities;
    private readonly IApplicationState _applicationState;
    private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
    private readonly ILogger<OutboxFolderHelper> _logger;

    public OutboxFolderHelper(IComObjectReleaser releaser,
                              IEmailAddressUtilities emailAddressUtilities,
                              IApplicationState applicationState,
                              IOptionsMonitor<SystemConfiguration> systemConfiguration,
                              ILogger<OutboxFolderHelper> logger)
    {
        _releaser = releaser;
        _emailAddressUtilities = emailAddressUtilities;
        _applicationState = applicationState;
        _systemConfiguration = systemConfiguration;
        _logger = logger;
    }

    /// <summary>
    /// The pairs live in application state, not in this scoped helper, so cached answers outlive
    /// each instance.
    /// </summary>
    private ICollection<(string entryId, bool isOutboxFolder)> OutboxFolderEntryIds => _applicationState.Value.OutboxFolderEntryIds;

    public bool IsOutboxFolderSelected(Microsoft.Office.Interop.Outlook.Explorer explorer)
    {
        try
        {
            // A current folder that is not a MAPIFolder, including null, gives false.
            if (explorer.CurrentFolder is Microsoft.Office.Interop.Outlook.MAPIFolder folder)
            {
                return IsOutboxFolder(folder);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e);
        }

        return false;
    }

    private bool IsOutboxFolder(Microsoft.Office.Interop.Outlook.MAPIFolder folder)
    {
        var currentFolderEntryId = folder.EntryID;

        // The same ID can be recorded more than once, and FirstOrDefault uses the earliest
        // matching pair.
        if (OutboxFolderEntryIds.Any(e => e.entryId.Equals(currentFolderEntryId)))
        {
            return OutboxFolderEntryIds
                .FirstOrDefault(x => x.entryId.Equals(currentFolderEntryId))
                .isOutboxFolder;
        }

        Microsoft.Office.Interop.Outlook.Store folderStore = null;
        string outboxEntryId = null;

        try
        {
            folderStore = folder.Store;
            outboxEntryId = GetOutboxEntryId(folderStore);
        }
        catch (Exception e)
        {
            _logger.LogError(e);
        }
        finally
        {
            // Only the store obtained here is released. The folder passed in is not released here.
            _releaser.TryRelease(folderStore);
        }

        if (outboxEntryId != null)
        {
            // The outbox is cached as true even when another folder is selected, so a later
            // selection of the outbox is a cache hit.
            OutboxFolderEntryIds.Add((outboxEntryId, true));
        }

        // When the lookup failed or was skipped, outboxEntryId is null, so the current folder is
        // cached as false and is not looked up again.
        if (currentFolderEntryId == outboxEntryId)
        {
            return true;
        }

        OutboxFolderEntryIds.Add((currentFolderEntryId, false));
        return false;
    }

    private string GetOutboxEntryId(Microsoft.Office.Interop.Outlook.Store folderStore)
    {
        if (folderStore is not null)
        {
            try
            {
                // Public-folder stores and stores excluded by configuration skip the outbox
                // lookup. They log at debug level and fall through to return null.
                if (folderStore.ExchangeStoreType != Microsoft.Office.Interop.Outlook.OlExchangeStoreType.olExchangePublicFolder && ShouldCheckForOutbox(folderStore, _systemConfiguration.CurrentValue.MailboxesWithoutOutboxRights))
                {
                    var outboxFolder = folderStore.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderOutbox);
                    return outboxFolder.EntryID;
                }

                _logger.LogDebug($"Skipped adding outbox for store: '{folderStore.DisplayName}' of type: '{folderStore.ExchangeStoreType}' because the store is an entry in MailboxesWithoutOutboxRights.");
            }
            catch (System.Runtime.InteropServices.COMException codException)
            {
                // Traversing deleted stores leads to sometimes to a com-exception, this can be safely ignored.
                _logger.LogWarning(codException, $"Adding outbox for store: '{folderStore?.DisplayName}' of type: '{folderStore?.ExchangeStoreType}' failed.");
            }
            catch (Exception e)
            {
                _logger.LogError(e);
            }
        }

        return null;
    }

    /// <summary>
    /// The setting is one string searched by substring. A setting of "Team Mailbox; Archive"
    /// excludes a store whose display name is "Archive". An empty or blank setting checks every
    /// store.
    /// </summary>
    private bool ShouldCheckForOutbox(Microsoft.Office.Interop.Outlook.Store store, string mailboxesWithoutOutboxRights)
    {
        if (string.IsNullOrWhiteSpace(mailboxesWithoutOutboxRights))
        {
            return true;
        }

        // The display name is searched in the setting as written, which is case-sensitive.
        if (!string.IsNullOrWhiteSpace(store.DisplayName) && mailboxesWithoutOutboxRights.Contains(store.DisplayName))
        {
            return false;
        }

        var mailAddressOfStore = _emailAddressUtilities.GetMailAddressFromStore(store);
        // A store with no resolvable address is checked. Otherwise the address is searched in a
        // lower-cased copy of the setting.
        return string.IsNullOrWhiteSpace(mailAddressOfStore) || !mailboxesWithoutOutboxRights.ToLower().Contains(mailAddressOfStore);
    }
}
