/*
 * Resolves a folder entry ID to a readable path of folder names joined by " - ", running from the
 * topmost folder ancestor down to the folder itself. Each COM object fetched is passed through the
 * COM object manager's Managed call, and the recursion climbs the Parent chain. A folder that is
 * not found is logged as a warning, any other exception is logged as an error, and both cases
 * return null instead of throwing.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using System;
using Melvimex.Folders;

namespace Melvimex.Office.Interop.Folders;

internal class FolderStore : IFolderStore
{
    private readonly IOutlookApplication _outlook;
    private readonly IComObjectManager _com;
    private readonly ILogger<FolderStore> _logger;

    public FolderStore(IOutlookApplication outlook, IComObjectManager comObjectManager, ILogger<FolderStore> logger)
    {
        _outlook = outlook;
        _com = comObjectManager;
        _logger = logger;
    }

    /// <summary>
    /// Returns null when the entry ID matches no folder or when building the path throws.
    /// </summary>
    public string? GetFolderNames(string folderEntryId)
    {
        try
        {
            return _com.Managed(
                () => GetFolder(folderEntryId),
                folder =>
                {
                    if (folder == null)
                    {
                        _logger.LogWarning("Folder with EntryID {FolderEntryId} not found.", folderEntryId);

                        return null;
                    }

                    return GetFolderNames(folder);
                });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex);

            return null;
        }
    }

    private MAPIFolder? GetFolder(string folderEntryID) => GetFolder(folderEntryID, null);

    /// <summary>
    /// Any exception from the lookup, such as a malformed ID, becomes null. The caller then logs it
    /// as "not found" rather than as an error.
    /// </summary>
    private MAPIFolder? GetFolder(string folderEntryID, string? storeEntryId)
    {
        try
        {
            return _outlook.GetNameSpace().GetFolderFromID(folderEntryID, storeEntryId);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Recursion stops once Parent is not a MAPIFolder, because "as" yields null. For example,
    /// Inbox under Mailbox, where Mailbox's parent is not a folder, gives "Mailbox - Inbox".
    /// </summary>
    private string GetFolderNames(MAPIFolder folder)
    {
        return _com.Managed(
            () => folder.Parent as MAPIFolder,
            parentFolder => parentFolder != null ?
                GetFolderNames(parentFolder) + " - " + folder.Name
                : folder.Name);
    }
}
