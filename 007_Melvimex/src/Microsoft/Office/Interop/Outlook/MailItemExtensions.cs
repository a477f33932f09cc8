using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary/>
    public static class MailItemExtensions
    {
        /// <summary>
        /// Tries to collect some debug data on the <see cref="MailItem" />.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> with debug info.
        /// </returns>
        public static string GetDebugInfo(this MailItem mailItem)
        {
            // Starts as null, so appending a string gives just that string; if all three reads
            // fail the method returns null rather than an empty string.
            string debugString = null;

            try
            {
                // Each property is read in its own try block so one failing read still lets the
                // others be collected.
                debugString = debugString + mailItem.Subject + "\n";
            }
            catch
            {}

            try
            {
                debugString = debugString + mailItem.SenderEmailAddress + "\n";
            }
            catch
            {}

            try
            {
                // The "s" format gives a sortable timestamp with no trailing newline, so it always
                // ends the string.
                debugString += mailItem.SentOn.ToString("s");
            }
            catch
            {}

            return debugString;
        }
        
        /// <summary>
        /// Determines whether or not this <see cref="MailItem" /> is a draft.
        /// </summary>
        /// <returns>
        /// <c>true</c> when the <see cref="MailItem" /> is a draft; <c>false</c>
        /// otherwise.
        /// </returns>
        public static bool IsMailDraft(this MailItem mail)
        {
            if (mail == null) {
                return false;
            }

            // An unsent item is a draft; a sent one only counts as a draft when it is the inline
            // response open in the active explorer.
            if (!mail.Sent)
            {
                return true;
            }

            return IsInlineResponse(mail);
        }

        /// <summary>
        /// Determines whether or not this <see cref="MailItem" /> is an inline
        /// response.
        /// </summary>
        /// <returns>
        /// <c>true</c> when this <see cref="MailItem" /> is an inline response;
        /// <c>false</c> otherwise.
        /// </returns>
        public static bool IsInlineResponse(this MailItem mail)
        {
            MailItem activeInlineResponse = null;

            try
            {
                var app = mail.Application;
                var explorer = app.ActiveExplorer();

                if (explorer != null)
                {
                    // The "as" cast gives null when the inline response is not a MailItem, which
                    // ends in false.
                    activeInlineResponse = explorer.ActiveInlineResponse as MailItem;
                }

                // Items are matched by EntryID because two wrappers for the same item are not
                // equal as references.
                if (activeInlineResponse != null && activeInlineResponse.EntryID == mail.EntryID)
                {
                    return true;
                }
            }
            catch (System.Exception)
            {}
            finally
            {
                // Only the inline response fetched here is released; the caller's mail and the
                // explorer are left alone.
                if (activeInlineResponse != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(activeInlineResponse);
                    }
                    catch
                    {}
                }
            }

            return false;
        }
    }
}
