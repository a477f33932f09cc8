/*
 * Answers state questions about an Outlook mail item and wraps save and close with logging.
 * IsMailDraft treats an unsent item as a draft and otherwise falls back to IsInlineResponse, which
 * checks the explorer's active inline response by message id. The COM objects obtained for that
 * check are released before returning.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.OfficePlugin.Utils;
using Exception = System.Exception;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils;

internal static class MailStateUtils
{
    /// <summary>
    /// Checks wether the current messageID from the input mailItem matches with the current active Inline response
    /// </summary>
    public static bool IsInlineResponse(MailItem mail)
    {
        Explorer? activeExplorer = null;
        MailItem? inlineResponse = null;
        try
        {
            // The match is by Melvimex id, not by object reference. Both COM objects are released
            // in finally.
            activeExplorer = OutlookActions.OutlookApp.ActiveExplorer();
            inlineResponse = activeExplorer?.ActiveInlineResponse as MailItem;
            if (inlineResponse != null && CompareObjectUtils.MailsHaveSameMelvimexId(inlineResponse, mail))
                return true;
        }
        catch (Exception e)
        {
            MelvimexCore.Get<ILogger>().LogException(e);
        }
        finally
        {
            ReleaserUtils.TryRelease(activeExplorer);
            if (inlineResponse != null) ReleaserUtils.TryRelease(inlineResponse);
        }

        return false;
    }

    public static bool IsMailDraft(MailItem? mailItem)
    {
        if (mailItem == null)
            return false;

        try
        {
            // If reading Sent throws, the error is logged and the inline-response check decides
            // instead.
            if (!mailItem.Sent)
                return true;
        }
        catch (Exception e)
        {
            MelvimexCore.Get<ILogger>().LogException(e);
        }

        // A sent item can still count as a draft when it matches the explorer's active inline
        // response.
        return IsInlineResponse(mailItem);
    }

    public static bool IsMailBlank(MailItem mailItem)
    {
        return mailItem.Size == 0;
    }

    public static bool Save(MailItem mailItem)
    {
        // Standalone items are not saved and report false without calling Save.
        if (mailItem.IsStandalone())
            return false;

        try
        {
            mailItem.Save();
            return true;
        }
        catch (Exception e)
        {
            MelvimexCore.Get<ILogger>().LogException(e);
            return false;
        }
    }

    public static void CloseMailItem(MailItem mailItem, OlInspectorClose inspectorClose)
    {
        try
        {
            // Failures are logged and swallowed, so callers get no signal that the close did not
            // happen.
            mailItem.Close(inspectorClose);
        }
        catch (Exception e)
        {
            MelvimexCore.Get<ILogger>().LogException(e);
        }
    }
}
