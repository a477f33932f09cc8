/*
 * Builds the same subject, sender and sent-time debug summary for a Redemption RDOMail that the
 * Outlook MailItem helper builds.
 */
using System;
using Redemption;

namespace Redemption
{
    internal static class RdoMailExtensions
    {
        public static string GetDebugInfo(this RDOMail mail)
        {
            // A read that fails is skipped on its own; if all three fail, the method returns null.
            string debugInfo = null;

            try
            {
                debugInfo += mail.Subject + "\n";
            }
            catch (Exception)
            {
            }

            try
            {
                debugInfo += mail.SenderEmailAddress + "\n";
            }
            catch (Exception)
            {
            }
            
            try
            {
                debugInfo += mail.SentOn.ToString("s");
            }
            catch (Exception)
            {
            }

            return debugInfo;
        }
    }
}
