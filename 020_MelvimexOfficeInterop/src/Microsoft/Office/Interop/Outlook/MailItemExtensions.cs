/*
 * Extension helpers on the Outlook MailItem that read item state and swallow COM errors instead of
 * throwing. GetDebugInfo builds a text summary. IsMailDraft, IsSavedAsDraft and IsInlineResponse
 * classify an item by its Sent flag, its EntryID and the active explorer's inline response.
 * IsStandalone combines IsMailDraft with a window-state lookup keyed by the item's hash code.
 */
using System;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Microsoft.Office.Interop.Outlook
{
    public static class MailItemExtensions
    {
        /// <summary>
        /// Get basic information about the mail for debugging proposes.
        /// </summary>
        public static string GetDebugInfo(this MailItem mailItem)
        {
            // Starts null and relies on C# string concatenation treating null as empty. Each
            // property is read in its own try, so one failed read only omits that part; if all
            // three fail, the result stays null.
            string debugInfo = null;

            try
            {
                debugInfo += mailItem.Subject + "\n";
            }
            catch (Exception)
            {
            }

            try
            {
                debugInfo += mailItem.SenderEmailAddress + "\n";
            }
            catch (Exception)
            {
            }
            
            try
            {
                // Format "s" gives the sortable date-time pattern, with no trailing newline.
                debugInfo += mailItem.SentOn.ToString("s");
            }
            catch (Exception)
            {
            }

            return debugInfo;
        }

        public static bool IsMailDraft(this MailItem mail)
        {
            // Short-circuits, so IsInlineResponse, which reaches the Application and the explorer,
            // runs only for items already marked sent.
            return mail != null && (!mail.Sent|| mail.IsInlineResponse());
        }

        public static bool IsSavedAsDraft(this MailItem mail)
        {
            // A non-empty EntryID means the unsent item has been stored, which separates a saved
            // draft from a brand-new one.
            return mail != null && !mail.Sent && !string.IsNullOrWhiteSpace(mail.EntryID);
        }

        public static bool IsInlineResponse(this MailItem mail)
        {
            MailItem activeInlineResponseItem = null;
            try
            {
                var application = mail.Application;
                var activeExplorer = application.ActiveExplorer();
                if (activeExplorer != null)
                {
                    activeInlineResponseItem = activeExplorer.ActiveInlineResponse as MailItem;
                }

                if (activeInlineResponseItem != null && activeInlineResponseItem.EntryID == mail.EntryID)
                    return true;
            }
            catch (Exception)
            {
                // ignore in case of error
            }
            finally
            {
                // Only the inline response item is released here. Any exception in the lookup
                // leaves the result false.
                if (activeInlineResponseItem != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(activeInlineResponseItem);
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the given <paramref name="mailItem"/> is a standalone window.
        /// </summary>
        /// <param name="mailItem">The mail to inspect.</param>
        /// <returns><c>true</c> if <paramref name="mailItem"/> is a standalone window, <c>false</c> otherwise.</returns>
        public static bool IsStandalone(this MailItem mailItem)
        {
            if (mailItem == null)
                return false;

            try
            {
                // Despite its name, isInlineResponse holds the IsMailDraft result, so any unsent
                // item or active inline response counts.
                var isInlineResponse = mailItem.IsMailDraft();

                Melvimex.ApplicationStateInstance
                    .Instance
                    .Value
                    .MailItemWindowState
                    .TryGetValue(mailItem.GetHashCode(), out Melvimex.Mail.ContextType contextType);

                return !isInlineResponse && contextType == Melvimex.Mail.ContextType.Inspector;
            }
            catch (Exception)
            {
                /* ignore in case of errors */
            }

            return false;
        }
    }
}
