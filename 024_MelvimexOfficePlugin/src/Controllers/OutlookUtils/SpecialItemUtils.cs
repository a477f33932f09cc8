/*
 * Maps Deleted Items, Drafts, Outbox and Sent Mail to the property URI built from each folder's
 * store entry-id tag.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common.Utils;
using static Melvimex.ApplicationConstants;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils;

internal static class SpecialItemUtils
{
    /// <summary>
    /// Any other folder, the inbox included, throws InvalidOperationException, so callers must pass
    /// one of the four mapped folders.
    /// </summary>
    public static string GetMapiEntryIDForSpecialOutlookItem(OlDefaultFolders folderToFind)
    {
        // https://learn.microsoft.com/en-us/office/client-developer/outlook/mapi/pidtagentryid-canonical-property
        return folderToFind switch
        {
            OlDefaultFolders.olFolderDeletedItems => Mapi.GetPropURI(EMAPITags.PR_IPM_WASTEBASKET_ENTRYID),
            OlDefaultFolders.olFolderDrafts => Mapi.GetPropURI(EMAPITags.PR_IPM_DRAFTS_ENTRYID),
            OlDefaultFolders.olFolderOutbox => Mapi.GetPropURI(EMAPITags.PR_IPM_OUTBOX_ENTRYID),
            OlDefaultFolders.olFolderSentMail => Mapi.GetPropURI(EMAPITags.PR_IPM_SENTMAIL_ENTRYID),
            _ => throw new InvalidOperationException("Couldn't find item: " + folderToFind)
        };
    }
}
