using Microsoft.Extensions.Logging;

using Melvimex.Extensions;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Office.Interop;
using Melvimex.Office.Interop.Mail;
using Melvimex.OfficePlugin.CurrentMessage;

using static Microsoft.Office.Interop.Outlook.MailItemExtensions;

namespace Melvimex.OfficePlugin.Mail;

internal class MailItemResolver : IMailItemResolver
{
    private readonly IComObjectReleaser _releaser;
    private readonly IOutlookApplication _outlookApplication;
    private readonly IOutboxFolderHelper _outboxFolderHelper;
    private readonly ILogger<MailItemResolver> _logger;
    private readonly IApplicationState _applicationState;
    private readonly IUserPropertyStore _userPropertyStore;

    public MailItemResolver(
        IComObjectReleaser releaser,
        IOutlookApplication outlookApplication,
        IOutboxFolderHelper outboxFolderHelper,
        ILogger<MailItemResolver> logger,
        IApplicationState applicationState,
        IUserPropertyStore userPropertyStore)
    {
        _releaser = releaser;
        _outlookApplication = outlookApplication;
        _outboxFolderHelper = outboxFolderHelper;
        _logger = logger;
        _applicationState = applicationState;
        _userPropertyStore = userPropertyStore ?? throw new ArgumentNullException(nameof(userPropertyStore));
    }

    public Microsoft.Office.Interop.Outlook.MailItem GetMailItemFromActiveContext(bool onlyReturnWhenDraft = false)
    {
        Microsoft.Office.Interop.Outlook.MailItem mailItem = null;
        var activeContext = GetActiveContext();

        try
        {
            mailItem = GetMailItemFromContext(activeContext, false, onlyReturnWhenDraft);
        }
        catch (Exception e)
        {
            _logger.LogError(e);
        }
        finally
        {
            // Only an Inspector is released here; an Explorer from the active context is left
            // alone.
            if (activeContext is Microsoft.Office.Interop.Outlook.Inspector inspector)
            {
                _releaser.TryRelease(inspector);
            }
        }

        return mailItem;
    }

    public Microsoft.Office.Interop.Outlook.MailItem GetMailItemFromContext(object context, bool tryGetActiveContextIfContextNull = true, bool onlyReturnWhenDraft = false)
    {
        // A null context returns null straight away, even when the fallback flag is set.
        if (context == null)
        {
            return null;
        }

        Microsoft.Office.Interop.Outlook.MailItem mailItem = null;

        if (context is Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            mailItem = GetMailItemFromInspector(inspector, onlyReturnWhenDraft);
        }

        if (mailItem != null)
        {
            return mailItem;
        }

        if (context is Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            mailItem = GetMailItemFromExplorer(explorer, onlyReturnWhenDraft);
        }

        // Falls back to the active context only when asked; GetMailItemFromActiveContext passes
        // false here, which stops the two methods from recursing into each other.
        mailItem ??= tryGetActiveContextIfContextNull == false
            ? null
            : GetMailItemFromActiveContext();
        return mailItem;
    }

    public Microsoft.Office.Interop.Outlook.MailItem GetMailItemFromInspectorsByMelvimexMessageId(MelvimexMessageId melvimexMessageId)
    {
        Microsoft.Office.Interop.Outlook.Inspectors inspectors = null;

        try
        {
            inspectors = _outlookApplication.GetInspectors();
            Microsoft.Office.Interop.Outlook.Inspector inspector = null;
            // Outlook collections are 1-based, so the loop runs from 1 through Count.
            for (var i = 1; i <= inspectors.Count; i++)
            {
                Microsoft.Office.Interop.Outlook.MailItem mailItem = null;

                try
                {
                    inspector = inspectors[i];
                    mailItem = inspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;

                    if (mailItem != null)
                    {
                        var messageIdFromMailItem = _userPropertyStore.GetMelvimexMessageId(mailItem);
                        // A null message ID on the item compares as no match, not as an error.
                        if (messageIdFromMailItem?.Equals(melvimexMessageId) == true)
                        {
                            return mailItem;
                        }
                        else
                        {
                            _releaser.TryRelease(mailItem);
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e);
                }
                finally
                {
                    // Released on every pass, including the match, because the returned mail item
                    // does not depend on the inspector reference.
                    _releaser.TryRelease(inspector);
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e);
        }
        finally
        {
            _releaser.TryRelease(inspectors);
        }

        return null;
    }

    private Microsoft.Office.Interop.Outlook.MailItem GetMailItemFromInspector(Microsoft.Office.Interop.Outlook.Inspector inspector, bool onlyReturnWhenDraft = false)
    {
        try
        {
            var mailItem = inspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;

            if (onlyReturnWhenDraft && mailItem != null && mailItem.IsMailDraft() == false)
            {
                _releaser.TryRelease(mailItem);
                return null;
            }

            return mailItem;
        }
        catch (Exception e)
        {
            _logger.LogError(e);
        }

        return null;
    }

    private Microsoft.Office.Interop.Outlook.MailItem GetMailItemFromExplorer(Microsoft.Office.Interop.Outlook.Explorer explorer, bool onlyReturnWhenDraft = false)
    {
        Microsoft.Office.Interop.Outlook.Selection selection = null;

        try
        {
            Microsoft.Office.Interop.Outlook.MailItem mailItem;
            // An inline reply being composed takes precedence over whatever is selected in the
            // list.
            if (explorer.ActiveInlineResponse is Microsoft.Office.Interop.Outlook.MailItem inlineResponseMailItem)
            {
                mailItem = inlineResponseMailItem;
            }
            else
            {
                selection = explorer.Selection;

                if (selection == null)
                {
                    return null;
                }

                if (selection.Count < 1)
                {
                    return null;
                }

                // Only the first selected item is considered when several are selected.
                mailItem = selection[1] as Microsoft.Office.Interop.Outlook.MailItem;
            }

            if (mailItem != null)
            {
                var setMailToNull = false;
                // A draft check runs first; the outbox check only applies to items that passed it.
                if (onlyReturnWhenDraft && !mailItem.IsMailDraft())
                {
                    setMailToNull = true;
                }
                else if (NeedToSetMailToNullBecauseOfBeingOutboxMail(mailItem, explorer))
                {
                    // Logs only the first time a given entry is seen as an outbox draft, so
                    // repeated selection changes do not flood the debug log.
                    if (mailItem.EntryID != _applicationState.Value.LastEntryIdReportedAsInOutbox)
                    {
                        _logger.LogDebug("Current Explorer context's was found in the list of outbox folders. Returning null MailItem, to avoid tampering with it, which will in turn void its Delayed sending.");
                        _applicationState.Value.LastEntryIdReportedAsInOutbox = mailItem.EntryID;
                    }
                    setMailToNull = true;
                }
                if (setMailToNull)
                {
                    _releaser.TryRelease(mailItem);
                    return null;
                }

                return mailItem;
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e);
        }
        finally
        {
            _releaser.TryRelease(selection);
        }

        return null;
    }

    private bool NeedToSetMailToNullBecauseOfBeingOutboxMail(Microsoft.Office.Interop.Outlook.MailItem mailItem, Microsoft.Office.Interop.Outlook.Explorer explorer)
    {
        // Remembering the last reported EntryID lets a draft still be skipped after the folder
        // selection has moved away from the outbox; drafts without an EntryID are never treated as
        // outbox mail.
        return mailItem.IsMailDraft() &&
               mailItem.EntryID != null &&
               (mailItem.EntryID == _applicationState.Value.LastEntryIdReportedAsInOutbox || _outboxFolderHelper.IsOutboxFolderSelected(explorer));
    }

    public ContextType GetContextType()
    {
        var context = GetActiveContext();

        // Anything that is not an Inspector, including null, counts as an Explorer.
        return context is Microsoft.Office.Interop.Outlook.Inspector
            ? ContextType.Inspector
            : ContextType.Explorer;
    }

    private object GetActiveContext()
    {
        return _outlookApplication.GetActiveWindow()
               .IfNullReturn(_outlookApplication.GetActiveInspector())
               .IfNullReturn(_outlookApplication.GetActiveExplorer());
    }
}
