/*
 * Works out which SMTP address an Outlook mail item belongs to: its sender, the account that sends
 * it, or the mailbox that received it. It does this by trying several independent strategies in a
 * fixed priority order. The nested GetSMTPAddressFrom class holds one strategy per method. Each
 * strategy takes a MailItem, returns an address, an empty string or null, and releases the COM
 * objects it obtains. The public entry points either hand the whole job to IEmailAddressUtilities
 * when a configuration flag is set, or chain the strategies and keep the first acceptable result,
 * optionally restricted to a list of potential users. Resolved addresses and account modes are
 * cached in two static dictionaries, and display-name-to-address mappings are kept in system
 * configuration under keys prefixed with "dpNameHash_".
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Configuration;
using Melvimex.Core.Config;
using Melvimex.Internal.Utils;
using Melvimex.Mail;
using Melvimex.Office.Interop.Mail;
using Melvimex.OfficePlugin.Utils;
using static Melvimex.ApplicationConstants;

namespace Melvimex.OfficePlugin.Controllers
{
    /// <summary>
    /// All state is static and shared by every caller. Nothing in the class removes entries from
    /// either dictionary, so a cached value lasts for the life of the process.
    /// </summary>
    internal static class OutlookEmailAddressUtils
    {
        /// <summary>
        /// Maps a raw address, exactly as Outlook reported it, to its resolved SMTP address. Only
        /// ReceivedByProperty writes entries; both ReceivedByProperty and ViaSenderProperty read
        /// them.
        /// </summary>
        private static readonly Dictionary<string, string> _emailAddresses = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by the lower-cased address. Only addresses that matched a store are cached, so an
        /// address with no store is rescanned across all stores on every call.
        /// </summary>
        private static readonly Dictionary<string, AccountMode> _emailAddressAccountModeDictionary = new Dictionary<string, AccountMode>();

        /// <summary>
        /// Every public method here has the shape MailItem to string, so it can be placed in the
        /// strategy lists that RunAndFind walks. Callers treat an empty or null return as "not
        /// found" and move to the next strategy.
        /// </summary>
        private static class GetSMTPAddressFrom
        {
            /// <summary>
            /// Returns the logged-in profile user's address only when the mail has no on-behalf
            /// name, or when that name equals the current user's name. Otherwise it returns empty,
            /// so mail sent for someone else is not attributed to the session user.
            /// </summary>
            public static string CurrentSessionUser(MailItem mail)
            {
                NameSpace nameSpace = null;
                Recipient recipient = null;
                AddressEntry addressEntry = null;

                try
                {
                    // TryRelease is called on all three COM references in finally, including any
                    // that were never assigned and are still null.
                    nameSpace = OutlookActions.NameSpace;
                    recipient = nameSpace.CurrentUser;

                    if (string.IsNullOrWhiteSpace(mail.SentOnBehalfOfName) ||
                        mail.SentOnBehalfOfName == recipient.Name)
                    {
                        addressEntry = recipient.AddressEntry;
                        return OutlookUtils.EmailAddressUtils.GetMailAddress(addressEntry);
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                finally
                {
                    OutlookUtils.ReleaserUtils.TryRelease(nameSpace);
                    OutlookUtils.ReleaserUtils.TryRelease(recipient);
                    OutlookUtils.ReleaserUtils.TryRelease(addressEntry);
                }
            }

            /// <summary>
            /// Looks in the sending account's display name for a substring shaped like an address.
            /// Returns null when the mail has no send account, and an empty string when the name
            /// contains no usable address.
            /// </summary>
            public static string DisplayName(MailItem mail)
            {
                Account sendUsingAccount = null;

                try
                {
                    sendUsingAccount = mail.SendUsingAccount;

                    if (sendUsingAccount != null)
                    {
                        var displayName = ExtractEmailaddressFromString(sendUsingAccount.DisplayName);
                        return displayName;
                    }
                }
                finally
                {
                    OutlookUtils.ReleaserUtils.TryRelease(sendUsingAccount);
                }

                return null;
            }

            /// <summary>
            /// Applies only to mail with no on-behalf name. It takes the parent folder's path and
            /// extracts the first address-shaped text from it. Any exception while doing so is
            /// logged as a warning, and the result is then empty.
            /// </summary>
            public static string FolderPath(MailItem mail)
            {
                if (string.IsNullOrWhiteSpace(mail.SentOnBehalfOfName))
                {
                    try
                    {
                        var folder = mail.Parent as MAPIFolder;
                        var parentFolder = folder.FolderPath;

                        return ExtractEmailaddressFromString(parentFolder);
                    }
                    catch (Exception ex)
                    {
                        MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                    }
                }

                return string.Empty;
            }

            /// <summary>
            /// Reads the received-by address MAPI property of the mail. A value that passes
            /// GeneralUtils.IsValidEmailAddress is used as it is; any other form goes through
            /// GetSMTPAddressFromExchangeAddress. Returns null when the property is absent or
            /// resolves to blank.
            /// </summary>
            public static string ReceivedByProperty(MailItem mail)
            {
                string emailAddress = null;
                PropertyAccessor accessor = null;

                try
                {
                    accessor = mail.PropertyAccessor;
                    // The null-conditional covers a missing accessor. A property value that is not
                    // a string becomes null through the as cast and is treated as absent.
                    var receivedByProp = accessor?.GetProperty(Mapi.GetPropURI(EMAPITags.PR_RECEIVED_BY_EMAIL_ADDRESS)) as string;

                    if (!string.IsNullOrEmpty(receivedByProp))
                    {
                        // On a cache hit the method returns immediately, and the finally block
                        // still releases the accessor.
                        _emailAddresses.TryGetValue(receivedByProp, out var mailAddresses);

                        if (!string.IsNullOrWhiteSpace(mailAddresses))
                        {
                            emailAddress = mailAddresses;
                            return emailAddress;
                        }

                        mailAddresses = GeneralUtils.IsValidEmailAddress(receivedByProp) ? receivedByProp : OutlookUtils.EmailAddressUtils.GetSMTPAddressFromExchangeAddress(receivedByProp);

                        if (!string.IsNullOrWhiteSpace(mailAddresses))
                        {
                            emailAddress = mailAddresses;
                            // Only non-blank resolutions are cached, so a raw value that failed to
                            // resolve is tried again on the next call.
                            _emailAddresses[receivedByProp] = emailAddress;
                        }
                    }
                }
                finally
                {
                    OutlookUtils.ReleaserUtils.TryRelease(accessor);
                }

                return emailAddress;
            }

            /// <summary>
            /// Picks the recipient that received the mail. That is the only recipient when there is
            /// exactly one; otherwise it is the first whose name equals ReceivedByName or
            /// ReceivedOnBehalfOfName. It returns a fixed MAPI property of that recipient as text.
            /// If reading the property throws, the exception is logged and the scan moves on to
            /// later recipients. Returns null when nothing matches.
            /// </summary>
            public static string ReceivedMAPIProperty(MailItem mailItem)
            {
                string result = null;

                Microsoft.Office.Interop.Outlook.Recipients recipients = null;

                try
                {
                    recipients = mailItem.Recipients;

                    // Outlook collections are indexed from 1, so the loop runs from 1 to Count
                    // inclusive.
                    for (int i = 1; i <= recipients.Count; i++)
                    {
                        Recipient recipient = null;

                        try
                        {
                            recipient = recipients[i];

                            // Because && binds tighter than ||, this reads as three alternatives.
                            // Example: with three recipients and ReceivedByName equal to the
                            // second recipient's name, the first fails both name tests and the
                            // second is chosen.
                            if (recipients.Count == 1 || mailItem.ReceivedByName != null && recipient.Name == mailItem.ReceivedByName || mailItem.ReceivedOnBehalfOfName != null && recipient.Name == mailItem.ReceivedOnBehalfOfName)
                            {
                                PropertyAccessor accessor = null;

                                try
                                {
                                    accessor = recipient.PropertyAccessor;

                                    var value = accessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
                                    result = value.ToString();

                                    // Returning here still runs every enclosing finally, releasing
                                    // the accessor, then the recipient, then the recipients
                                    // collection.
                                    return result;
                                }
                                catch (Exception ex)
                                {
                                    MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                                }
                                finally
                                {
                                    OutlookUtils.ReleaserUtils.TryRelease(accessor);
                                }
                            }
                        }
                        finally
                        {
                            OutlookUtils.ReleaserUtils.TryRelease(recipient);
                        }
                    }
                }
                finally
                {
                    OutlookUtils.ReleaserUtils.TryRelease(recipients);
                }

                return result;
            }

            /// <summary>
            /// Works out which recipient is the local mailbox from the BCC, To and CC headers.
            /// Exactly one BCC address wins outright. Otherwise To and CC are pooled, and a single
            /// pooled address wins. With several, it prefers the send account's address if present,
            /// then the first address that has a valid account, then the first that has an original
            /// account. Returns an empty string when nothing decides, including after a caught
            /// exception.
            /// </summary>
            public static string ReceiverHeader(MailItem mailItem)
            {
                string emailAddress = string.Empty;
                var recipientsTo = new List<string>();
                var recipientsBCC = new List<string>();

                try
                {
                    foreach (var bcc in ListFromHeader(mailItem, "BCC"))
                    {
                        var mailAddress = ExtractEmailaddressFromString(bcc);

                        if (!string.IsNullOrWhiteSpace(mailAddress))
                        {
                            recipientsBCC.Add(mailAddress);
                        }
                    }
                    // Example: BCC holds one address and To holds five; the BCC address is
                    // returned without reading To. Two or more BCC addresses fall through to the
                    // To and CC logic.
                    if (recipientsBCC.Count == 1)
                    {
                        return recipientsBCC.FirstOrDefault();
                    }

                    foreach (var to in ListFromHeader(mailItem, "To"))
                    {
                        var mailAddress = ExtractEmailaddressFromString(to);

                        if (!string.IsNullOrWhiteSpace(mailAddress))
                        {
                            recipientsTo.Add(mailAddress);
                        }
                    }

                    foreach (var cc in ListFromHeader(mailItem, "CC"))
                    {
                        var mailAddress = ExtractEmailaddressFromString(cc);

                        if (!string.IsNullOrWhiteSpace(mailAddress))
                        {
                            // CC addresses go into the same list as To, so one To address plus one
                            // CC address counts as two and needs the tie-break below.
                            recipientsTo.Add(mailAddress);
                        }
                    }
                    if (recipientsTo.Count == 1)
                    {
                        return recipientsTo.FirstOrDefault();
                    }
                    else if (recipientsTo.Count > 1)
                    {
                        Account account = null;

                        try
                        {
                            account = mailItem.SendUsingAccount;

                            if (account != null && account.SmtpAddress != null)
                            {
                                // Header entries were lower-cased by ListFromHeader and
                                // List.Contains compares case-sensitively. The account address
                                // therefore matches only if it is also lower-case.
                                if (recipientsTo.Contains(account.SmtpAddress))
                                {
                                    return account.SmtpAddress;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                        }
                        finally
                        {
                            OutlookUtils.ReleaserUtils.TryRelease(account);
                        }

                        var recipientsWithMelvimexAccountOrIsAccount = new List<string>();

                        // The IsOriginal pass runs only when no address has a valid account.
                        // Within either pass, header order decides which address is returned.
                        recipientsWithMelvimexAccountOrIsAccount.AddRange(recipientsTo.Where(e => EmailAdressHasAccount(e, checkForIsMelvimexAccount: true)));

                        if (recipientsWithMelvimexAccountOrIsAccount.Count == 0)
                        {
                            recipientsWithMelvimexAccountOrIsAccount.AddRange(recipientsTo.Where(e => EmailAdressHasAccount(e, checkOriginal: true)));
                        }

                        if (recipientsWithMelvimexAccountOrIsAccount.Count > 0)
                        {
                            return recipientsWithMelvimexAccountOrIsAccount.FirstOrDefault();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                }

                return emailAddress;
            }

            /// <summary>
            /// Reads the named header through IUserPropertyStore, lower-cases it and splits it on
            /// commas without trimming. Each piece can still carry spaces or a display name, which
            /// is why callers run ExtractEmailaddressFromString on every piece. Returns an empty
            /// list for a blank header.
            /// </summary>
            private static List<string> ListFromHeader(MailItem mailItem, string headerName)
            {
                var header = MelvimexCore.Get<IUserPropertyStore>().Get(headerName, mailItem, true);

                if (!string.IsNullOrWhiteSpace(header))
                {
                    var splitString = header.ToLower().Split(',');
                    return splitString.ToList();
                }
                else
                {
                    return new List<string>();
                }
            }

            /// <summary>
            /// Returns the first raw comma-separated piece of the From header, without extracting
            /// an address from it. Inside RunAndFind the piece is accepted only if
            /// GeneralUtils.IsValidEmailAddress accepts it whole. Returns null when the header is
            /// blank.
            /// </summary>
            public static string SenderFromHeader(MailItem mailItem)
            {
                return ListFromHeader(mailItem, "From").FirstOrDefault();
            }

            /// <summary>
            /// Returns null when the mail has no sender address. The address is returned as it is
            /// only when the type is exactly "SMTP" and the value validates. Any other type, a
            /// blank type, or an invalid value is resolved through
            /// GetSMTPAddressFromExchangeAddress instead.
            /// </summary>
            public static string SenderOfMail(MailItem mail)
            {
                if (string.IsNullOrWhiteSpace(mail.SenderEmailAddress))
                {
                    return null;
                }
                else if (string.IsNullOrWhiteSpace(mail.SenderEmailType) || mail.SenderEmailType != "SMTP" || !GeneralUtils.IsValidEmailAddress(mail.SenderEmailAddress))
                {
                    return OutlookUtils.EmailAddressUtils.GetSMTPAddressFromExchangeAddress(mail.SenderEmailAddress);
                }

                return mail.SenderEmailAddress;
            }

            /// <summary>
            /// Work around for problem where Outlook can not resolve correct SMTP-address for
            /// SentOnBehalf-user.
            /// </summary>
            public static string SenderViaReply(MailItem mail)
            {
                // Searches the mail's SaveSentMessageFolder for an earlier mail sent on behalf of
                // the same name, creates a reply to it, and reads the reply's first recipient.
                // Outlook fills that recipient in from the found mail, so its SMTP address comes
                // from Outlook's own resolution. Returns an empty string when the mail has no
                // on-behalf name, and null when there is no folder or no match.
                if (mail == null || string.IsNullOrWhiteSpace(mail.SentOnBehalfOfName))
                {
                    return string.Empty;
                }

                MAPIFolder maipFolder = null;
                MailItem replyMail = null;
                Microsoft.Office.Interop.Outlook.Recipients recipients = null;
                Recipient recipient = null;

                try
                {
                    maipFolder = mail.SaveSentMessageFolder;

                    if (maipFolder != null)
                    {
                        var sentmail = FindFirstMailWithSentOnBehalfName(maipFolder, mail.SentOnBehalfOfName);
                        if (sentmail != null)
                        {
                            // The reply is a new item that is never saved or sent here; it exists
                            // only so its recipient can be read, and it is released in finally.
                            replyMail = sentmail.Reply();
                            recipients = replyMail.Recipients;
                            recipient = recipients[1];
                            // GetSMTPAddressForRecipient returns a set, and only its first element
                            // in enumeration order is used.
                            return GetSMTPAddressForRecipient(recipient).FirstOrDefault();
                        }
                    }
                }
                finally
                {
                    OutlookUtils.ReleaserUtils.TryRelease(maipFolder);
                    OutlookUtils.ReleaserUtils.TryRelease(replyMail);
                    OutlookUtils.ReleaserUtils.TryRelease(recipients);
                    OutlookUtils.ReleaserUtils.TryRelease(recipient);
                }

                return null;
            }

            /// <summary>
            /// The full path may resolve the name from a sent mail found in another store; see
            /// SentOnBehalfImpl and GetSMTPAddressFromUserName.
            /// </summary>
            public static string SentOnBehalf(MailItem mail)
            {
                return SentOnBehalfImpl(mail);
            }

            /// <summary>
            /// Same as 'SentOnBehalf' but does not resolve via the sending user of a found sent mail.
            /// </summary>
            public static string SentOnBehalfSOE(MailItem mail)
            {
                // avoidSOE makes GetSMTPAddressFromUserName skip any store whose Sent Items holds
                // a mail, rather than resolving through GetSMTPAddressOfSendingUserOfMail. That
                // method lists this variant itself, so without the flag the lookup would lead back
                // into itself.
                return SentOnBehalfImpl(mail, avoidSOE: true);
            }

            /// <summary>
            /// Returns the address from GetMailAddress for the send account. Returns null when
            /// there is no send account or its SmtpAddress is blank.
            /// </summary>
            public static string UsingAccount(MailItem mailItem)
            {
                Account account = null;

                try
                {
                    // The account used for sending the message.
                    account = mailItem.SendUsingAccount;
                    return account != null && !string.IsNullOrWhiteSpace(account.SmtpAddress)
                        ? OutlookUtils.EmailAddressUtils.GetMailAddress(account, true)
                        : null;
                }
                finally
                {
                    OutlookUtils.ReleaserUtils.TryRelease(account);
                }
            }

            /// <summary>
            /// Resolves the address of the Sender entry in three steps: a cached resolution first,
            /// then the entry's address if it validates, then the Exchange user's primary SMTP
            /// address. Addresses found through Exchange are not added to the cache. Returns null
            /// when there is no sender or nothing resolves.
            /// </summary>
            public static string ViaSenderProperty(MailItem mailItem)
            {
                string result = null;
                AddressEntry sender = null;

                try
                {
                    // The AddressEntry object that represents the sender of the item.
                    sender = mailItem.Sender;

                    if (sender != null)
                    {
                        var address = OutlookUtils.AddressEntryUtils.GetSMTPAddress(sender);

                        if (!string.IsNullOrWhiteSpace(address))
                        {
                            // The cache key is the raw address. Entries are written only by
                            // ReceivedByProperty, so a hit here reuses a resolution made for a
                            // received mail.
                            _emailAddresses.TryGetValue(address, out result);

                            if (string.IsNullOrWhiteSpace(result))
                            {
                                if (GeneralUtils.IsValidEmailAddress(address))
                                {
                                    result = address;
                                    return result;
                                }

                                ExchangeUser exchangeUser = null;

                                try
                                {
                                    exchangeUser = sender.GetExchangeUser();
                                    if (exchangeUser != null && !string.IsNullOrWhiteSpace(exchangeUser.PrimarySmtpAddress))
                                    {
                                        result = exchangeUser.PrimarySmtpAddress;
                                    }
                                    else
                                    {
                                        MelvimexCore.Get<ILogger>().LogMessage("Unable to get exchange user from " + address, ELogLevel.Info);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                                }
                                finally
                                {
                                    OutlookUtils.ReleaserUtils.TryRelease(exchangeUser);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (sender != null)
                    {
                        OutlookUtils.ReleaserUtils.TryRelease(sender);
                    }
                }
                return result;
            }

            /// <summary>
            /// Scans at most the searchMax highest-indexed items, from the top index downward and
            /// skipping drafts. Returns the first item whose SentOnBehalfOfName equals the given
            /// name exactly. Items that do not match are released inside the loop; the returned
            /// item is not released here and belongs to the caller.
            /// </summary>
            private static MailItem FindFirstMailWithSentOnBehalfName(MAPIFolder folderToSearch, string sentOnBehalfName, int searchMax = 50)
            {
                Items mailItems = null;

                try
                {
                    mailItems = folderToSearch.Items;
                    int count = mailItems.Count;
                    // Example: 120 items with searchMax 50 gives start 70, so j runs from 120 down
                    // to 71, which is 50 items. With 30 items, start is 0 and j runs from 30 down
                    // to 1.
                    var start = count > searchMax ? count - searchMax : 0;
                    for (var j = count; start < j; j--)
                    {
                        MailItem mailItem = null;

                        try
                        {
                            // An item that is not a MailItem becomes null after the cast. Any
                            // exception while inspecting an item is logged, and the scan continues
                            // with the next index.
                            mailItem = mailItems[j] as MailItem;

                            if (!OutlookUtils.MailStateUtils.IsMailDraft(mailItem) &&
                                !string.IsNullOrWhiteSpace(mailItem.SentOnBehalfOfName) &&
                                mailItem.SentOnBehalfOfName == sentOnBehalfName)
                            {
                                return mailItem;
                            }
                            else
                            {
                                OutlookUtils.ReleaserUtils.TryRelease(mailItem);
                            }
                        }
                        catch (Exception ex)
                        {
                            MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                        }
                    }
                }
                finally
                {
                    OutlookUtils.ReleaserUtils.TryRelease(mailItems);
                }

                return null;
            }

            /// <summary>
            /// Resolves the on-behalf display name in three steps: the mapping stored in
            /// configuration, then GetSMTPAddressFromUserName, then SenderViaReply. A non-null
            /// result from either fallback is stored through AddToDisplayNameToEmailAddress, so the
            /// next call is answered from the mapping. Returns an empty string when the mail has no
            /// on-behalf name.
            /// </summary>
            private static string SentOnBehalfImpl(MailItem mail, bool avoidSOE = false)
            {
                string result = string.Empty;

                if (!string.IsNullOrWhiteSpace(mail.SentOnBehalfOfName))
                {
                    var displayName = mail.SentOnBehalfOfName;

                    var userEmailToAccountMapping = SystemConfigurationFacade.CurrentValue.UserEmailMapping.AsDictionary();
                    userEmailToAccountMapping.TryGetValue($"dpNameHash_{displayName}", out result);

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = GetSMTPAddressFromUserName(displayName, avoidSOE);

                        if (string.IsNullOrWhiteSpace(result))
                        {
                            MelvimexCore.Get<ILogger>().LogMessage($"Ended up in OnBehalf via reply for unexpected version. Name: {displayName}", ELogLevel.Warning);

                            result = SenderViaReply(mail);
                        }

                        // SenderViaReply returns null when no matching sent mail exists, and a
                        // null result is not stored in configuration.
                        if (result != null)
                        {
                            AddToDisplayNameToEmailAddress(displayName, result);
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the set built by RecipientUtils.GetSMTPAddresses; callers in this class use only
        /// its first element.
        /// </summary>
        public static HashSet<string> GetSMTPAddressForRecipient(Recipient recipient)
        {
            return OutlookUtils.RecipientUtils.GetSMTPAddresses(recipient);
        }

        /// <summary>
        /// Tries the strategies for a draft in sender-first order. RunAndFind turns any exception
        /// into no result, and the first value that GeneralUtils validates is returned. Returns
        /// null when no strategy produces a valid address.
        /// </summary>
        public static string GetSMTPAddressOfDraft(MailItem mail)
        {
            var methods = new List<Func<MailItem, string>>
            {
                GetSMTPAddressFrom.ViaSenderProperty,
                GetSMTPAddressFrom.SentOnBehalf,
                GetSMTPAddressFrom.UsingAccount,
                GetSMTPAddressFrom.SenderOfMail,
                GetSMTPAddressFrom.DisplayName,
                GetSMTPAddressFrom.FolderPath,
                GetSMTPAddressFrom.CurrentSessionUser
            };

            return RunAndFind(methods, mail, CheckEmail());
        }

        /// <summary>
        /// When UseThoroughMailResolutionMethod is on, the job goes to
        /// IEmailAddressUtilities.GetEmailAddressOfOwner and its canonical form is returned. If
        /// that finds nothing, or the flag is off, receiver-side strategies run, followed by
        /// sender-side ones. The fallback message below is logged on both of those paths.
        /// </summary>
        public static string GetSMTPAddressOfNonDraft(MailItem mail, List<string> potentialUsers = null)
        {
            if (SystemConfigurationFacade.CurrentValue.UseThoroughMailResolutionMethod)
            {
                var sender = MelvimexCore.Get<IEmailAddressUtilities>().GetEmailAddressOfOwner(mail, potentialUsers);

                if (sender != null)
                {
                    return sender.Canonical;
                }
            }

            MelvimexCore.Get<ILogger>()
                .LogMessage($"Email address not found for mail '{mail.Subject}' via the new method. Falling back to the previous resolution method.", ELogLevel.Info);

            string result = string.Empty;
            if (potentialUsers == null || potentialUsers.Count == 0)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Potential users empty, not filtering senders", ELogLevel.Info);
            }

            // All three receiver strategies run and are logged, even though at most one of their
            // results is used.
            var receiverHeader = GetSMTPAddressFrom.ReceiverHeader(mail);
            MelvimexCore.Get<ILogger>().LogMessage($"Email address found for mail '{mail.Subject}' via ReceiverHeader = '{(string.IsNullOrEmpty(receiverHeader) ? "<empty>" : receiverHeader)}'", ELogLevel.Info);

            var receivedByProperty = GetSMTPAddressFrom.ReceivedByProperty(mail);
            MelvimexCore.Get<ILogger>().LogMessage($"Email address found for mail '{mail.Subject}' via ReceivedByProperty = '{(string.IsNullOrEmpty(receivedByProperty) ? "<empty>" : receivedByProperty)}'", ELogLevel.Info);

            var receivedMAPIProperty = GetSMTPAddressFrom.ReceivedMAPIProperty(mail);
            MelvimexCore.Get<ILogger>().LogMessage($"Email address found for mail '{mail.Subject}' via ReceivedMAPIProperty = '{(string.IsNullOrEmpty(receivedMAPIProperty) ? "<empty>" : receivedMAPIProperty)}'", ELogLevel.Info);

            // Takes the first non-blank value that appears in potentialUsers, compared
            // case-insensitively; when the list is null or empty, any non-blank value is taken.
            // Example: the list holds A, ReceiverHeader yields B, and ReceivedByProperty yields A
            // in upper case, so the latter is returned. If none qualifies, the sender strategies
            // run with the same filter.
            result = new[] { receiverHeader, receivedByProperty, receivedMAPIProperty }.FirstOrDefault(email =>
                !string.IsNullOrWhiteSpace(email) && (potentialUsers == null || potentialUsers.Count == 0 || potentialUsers.Contains(email, StringComparer.OrdinalIgnoreCase)))
                ?? GetSMTPAddressOfSenderOfMail(mail, potentialUsers);

            MelvimexCore.Get<ILogger>().LogMessage($"Found Email address '{result ?? "not found"} via the old method for mail '{mail.Subject}'", ELogLevel.Info);

            return result;
        }

        /// <summary>
        /// Returns false for a blank address. Returns the flag's value when the list is null or
        /// empty. Otherwise it does an ordinal, case-insensitive membership test.
        /// </summary>
        private static bool IsInListOfPotentialUsers(string emailAddress, List<string> potentialUsers = null, bool returnTrueIfPotentialUsersIsEmpty = true)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return false;
            }

            if (potentialUsers is null || !potentialUsers.Any())
            {
                return returnTrueIfPotentialUsersIsEmpty;
            }

            return potentialUsers.Any(u => u.Equals(emailAddress, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Runs all six sender strategies and logs each result, then returns the first non-blank
        /// value that passes the potential-user filter, or null. The calls are not wrapped in
        /// TryGetValue, so an exception that a strategy does not catch itself reaches the caller.
        /// </summary>
        public static string GetSMTPAddressOfSenderOfMail(MailItem mail, List<string> potentialUsers = null)
        {
            var result = string.Empty;

            var viaSenderProperty = GetSMTPAddressFrom.ViaSenderProperty(mail);
            MelvimexCore.Get<ILogger>().LogMessage($"Email address found for mail '{mail.Subject}' via ViaSenderProperty = '{(string.IsNullOrEmpty(viaSenderProperty) ? "<empty>" : viaSenderProperty)}'", ELogLevel.Info);

            var sentOnBehalf = GetSMTPAddressFrom.SentOnBehalf(mail);
            MelvimexCore.Get<ILogger>().LogMessage($"Email address found for mail '{mail.Subject}' via SentOnBehalf = '{(string.IsNullOrEmpty(sentOnBehalf) ? "<empty>" : sentOnBehalf)}'", ELogLevel.Info);

            var usingAccount = GetSMTPAddressFrom.UsingAccount(mail);
            MelvimexCore.Get<ILogger>().LogMessage($"Email address found for mail '{mail.Subject}' via UsingAccount = '{(string.IsNullOrEmpty(usingAccount) ? "<empty>" : usingAccount)}'", ELogLevel.Info);

            var senderOfMail = GetSMTPAddressFrom.SenderOfMail(mail);
            MelvimexCore.Get<ILogger>().LogMessage($"Email address found for mail '{mail.Subject}' via SenderOfMail = '{(string.IsNullOrEmpty(senderOfMail) ? "<empty>" : senderOfMail)}'", ELogLevel.Info);

            var displayName = GetSMTPAddressFrom.DisplayName(mail);
            MelvimexCore.Get<ILogger>().LogMessage($"Email address found for mail '{mail.Subject}' via DisplayName = '{(string.IsNullOrEmpty(displayName) ? "<empty>" : displayName)}'", ELogLevel.Info);

            var currentSessionUser = GetSMTPAddressFrom.CurrentSessionUser(mail);
            MelvimexCore.Get<ILogger>().LogMessage($"Email address found for mail '{mail.Subject}' via CurrentSessionUser = '{(string.IsNullOrEmpty(currentSessionUser) ? "<empty>" : currentSessionUser)}'", ELogLevel.Info);

            result = new[] { viaSenderProperty, sentOnBehalf, usingAccount, senderOfMail, displayName, currentSessionUser }.FirstOrDefault(email =>
                !string.IsNullOrWhiteSpace(email) && (potentialUsers == null || potentialUsers.Count == 0 || potentialUsers.Contains(email, StringComparer.OrdinalIgnoreCase)));

            MelvimexCore.Get<ILogger>().LogMessage($"Found Sender Email address '{result ?? "not found"} via the old method for mail '{mail.Subject}'", ELogLevel.Info);

            return result;
        }

        /// <summary>
        /// Uses the same thorough-method delegation as GetSMTPAddressOfNonDraft, falling back to
        /// the sender strategies only. GetSMTPAddressOfSenderOfMail has already applied the filter,
        /// so the check below mainly turns its null into an empty string.
        /// </summary>
        public static string GetSMTPAddressOfSenderOfNonDraft(MailItem mail, List<string> potentialUsers = null)
        {
            if (SystemConfigurationFacade.CurrentValue.UseThoroughMailResolutionMethod)
            {
                var sender = MelvimexCore.Get<IEmailAddressUtilities>().GetEmailAddressOfOwner(mail, potentialUsers);

                if (sender != null)
                {
                    return sender.Canonical;
                }

                MelvimexCore.Get<ILogger>()
                    .LogMessage($"Email address not found for mail '{mail.Subject}' via the new method. Falling back to the previous resolution method.", ELogLevel.Info);
            }

            string result = string.Empty;
            var senderFoundViaOldMethod = GetSMTPAddressOfSenderOfMail(mail, potentialUsers);
            if (IsInListOfPotentialUsers(senderFoundViaOldMethod, potentialUsers))
            {
                result = senderFoundViaOldMethod;
            }

            MelvimexCore.Get<ILogger>().LogMessage($"Found Email address '{result ?? "not found"} via the old method for mail '{mail.Subject}'", ELogLevel.Info);

            return result;
        }

        /// <summary>
        /// Lower-cases the address and checks the cache. On a miss it scans all stores for one
        /// whose address matches case-insensitively and caches that store's account mode. Returns
        /// None for a blank address or when no store matches; a None result is not cached.
        /// </summary>
        public static AccountMode GetAccountMode(string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return AccountMode.None;
            }

            emailAddress = emailAddress.ToLower();

            if (_emailAddressAccountModeDictionary.ContainsKey(emailAddress))
            {
                return _emailAddressAccountModeDictionary[emailAddress];
            }

            Stores stores = null;

            try
            {
                stores = OutlookUtils.StoreUtils.GetStores();

                // Outlook's Stores collection is indexed from 1. The store is released in finally
                // on every iteration, including the one that returns.
                for (int storeIndex = 1; storeIndex <= stores.Count; storeIndex++)
                {
                    Store store = null;

                    try
                    {
                        store = stores[storeIndex];
                        var storeMailAddress = OutlookUtils.EmailAddressUtils.GetMailAddress(store);

                        if (storeMailAddress.Equals(emailAddress, StringComparison.OrdinalIgnoreCase))
                        {
                            var accountMode = OutlookUtils.StoreUtils.GetAccountMode(store);
                            _emailAddressAccountModeDictionary[emailAddress] = accountMode;
                            return accountMode;
                        }
                    }
                    finally
                    {
                        OutlookUtils.ReleaserUtils.TryRelease(store);
                    }
                }
            }
            finally
            {
                OutlookUtils.ReleaserUtils.TryRelease(stores);
            }

            return AccountMode.None;
        }

        /// <summary>
        /// Store mapping of display name -> email address that Outlook failed to resolve.
        /// The next time the mapping is tried, it should then be resolved.
        /// </summary>
        private static void AddToDisplayNameToEmailAddress(string key, string value)
        {
            // The key is the prefix followed by the raw display name. SentOnBehalfImpl and
            // GetSMTPAddressFromUserName look entries up with the same prefix, so all three must
            // agree.
            var keyHashed = $"dpNameHash_{key}";

            // The change is applied to configuration through SystemConfigurationManager, and an
            // existing entry for the same display name is overwritten.
            SystemConfigurationManager.Instance.Change(
                (config) =>
                {
                    config.UserEmailMapping[keyHashed] = value;
                }
            );
        }

        /// <summary>
        /// Checks if resolved email is valid.
        /// </summary>
        private static Func<string, bool> CheckEmail()
        {
            // Any string that GeneralUtils.IsValidEmailAddress rejects makes RunAndFind move on to
            // the next strategy.
            return new Func<string, bool>(s => { return GeneralUtils.IsValidEmailAddress(s); });
        }

        /// <summary>
        /// Tjek if emailadress is part of an Melvimex or Original-account.
        /// </summary>
        private static bool EmailAdressHasAccount(string email, bool checkForIsMelvimexAccount = false,
            bool checkOriginal = false)
        {
            if (!string.IsNullOrWhiteSpace(email))
            {
                var accountWithMatchingEmailAdress = false;
                // All accounts are loaded on every call. ReceiverHeader calls this once per pooled
                // address, and again per address in its second pass.
                var accounts = MelvimexCore.Get<AccountRepository>().GetAll();
                // checkForIsMelvimexAccount takes precedence over checkOriginal when both are set.
                // With neither set, any account for the address counts.
                accountWithMatchingEmailAdress = checkForIsMelvimexAccount
                    ? accounts.Any(a => a.ForEmailAddress(email) && a.IsValidAccount)
                    : checkOriginal
                        ? accounts.Any(a => a.ForEmailAddress(email) && a.IsOriginal)
                        : accounts.Any(a => a.ForEmailAddress(email));

                if (!accountWithMatchingEmailAdress)
                {
                    // A miss is logged every time, so in ReceiverHeader an address without a
                    // matching account can be logged once in each pass.
                    MelvimexCore.Get<ILogger>().LogMessage("Email found but not an account: " + email, ELogLevel.Info);
                }

                return accountWithMatchingEmailAdress;
            }

            return false;
        }

        /// <summary>
        /// Extracts pure emailadress for a string.
        /// </summary>
        private static string ExtractEmailaddressFromString(string sourceToFindEmailIn)
        {
            // Matches a local part of letters, digits and ._%+-, then @, then a domain of letters,
            // digits, dots and hyphens, ending in a dot and at least two letters.
            var emailPattern =
                @"[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}";

            // Only the first match is taken. With no match, the Match value is an empty string,
            // which fails validation, so the method returns empty.
            var mail = Regex.Match(sourceToFindEmailIn, emailPattern).ToString();

            if (mail == null || !GeneralUtils.IsValidEmailAddress(mail))
            {
                return string.Empty;
            }

            return mail;
        }

        /// <summary>
        /// Resolves the sending user of a mail found in a Sent Items folder, with the send account
        /// first because a sent item records the account it went out through. It uses
        /// SentOnBehalfSOE, not SentOnBehalf, to keep the name lookup from coming back here.
        /// </summary>
        private static string GetSMTPAddressOfSendingUserOfMail(MailItem mail)
        {
            var methods = new List<Func<MailItem, string>>
            {
                GetSMTPAddressFrom.UsingAccount,
                GetSMTPAddressFrom.SenderOfMail,
                GetSMTPAddressFrom.ViaSenderProperty,
                GetSMTPAddressFrom.SenderFromHeader,
                GetSMTPAddressFrom.SentOnBehalfSOE,
                GetSMTPAddressFrom.FolderPath,
                GetSMTPAddressFrom.CurrentSessionUser
            };

            return RunAndFind(methods, mail, CheckEmail());
        }

        /// <summary>
        /// Tries several sources in order: the name itself if it already validates as an address,
        /// then the stored display-name mapping, then an address-book entry for the name. Last, it
        /// looks at stores whose display name equals the name and resolves from mail in their Sent
        /// Items folder or its parent. Each step runs only while the result is still blank.
        /// </summary>
        private static string GetSMTPAddressFromUserName(string userName, bool avoidSOE)
        {
            if (GeneralUtils.IsValidEmailAddress(userName))
            {
                return userName;
            }

            var userEmailToAccountMapping = SystemConfigurationFacade.CurrentValue.UserEmailMapping.AsDictionary();
            userEmailToAccountMapping.TryGetValue($"dpNameHash_{userName}", out var result);

            #region MAPI
            if (string.IsNullOrWhiteSpace(result))
            {
                AddressEntry addressEntry = null;

                try
                {
                    addressEntry = OutlookUtils.AddressEntryUtils.GetAddressEntry(userName);

                    if (addressEntry != null)
                    {
                        result = OutlookUtils.AddressEntryUtils.GetSMTPAddress(addressEntry);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the address-book lookup are logged at the default level, and
                    // resolution continues with the store scan.
                    MelvimexCore.Get<ILogger>().LogException(e);
                }
                finally
                {
                    OutlookUtils.ReleaserUtils.TryRelease(addressEntry);
                }
            }
            #endregion
            #region Folders

            if (string.IsNullOrWhiteSpace(result))
            {
                Stores stores = null;

                try
                {
                    stores = OutlookUtils.StoreUtils.GetStores();

                    for (var i = 1; i <= stores.Count; i++)
                    {
                        Store store = null;
                        MAPIFolder rootFolder = null;

                        try
                        {
                            store = stores[i];
                            MelvimexCore.Get<ILogger>().LogMessage("store.DisplayName: " + store.DisplayName + ", userName: " + userName, ELogLevel.Info);

                            // The store display name must equal the user name exactly, including
                            // case.
                            if (store.DisplayName == userName)
                            {
                                PropertyAccessor propertyAccessor = null;

                                try
                                {
                                    propertyAccessor = store.PropertyAccessor;

                                    // Entry identifier of the Sent Items folder.
                                    var propVal = (byte[])propertyAccessor.GetProperty(
                                        OutlookUtils.SpecialItemUtils.GetMapiEntryIDForSpecialOutlookItem(OlDefaultFolders.olFolderSentMail));
                                    var hexCode = string.Concat(propVal.Select(x => x.ToString("X2")));
                                    rootFolder = OutlookUtils.FolderUtils.GetFolder(hexCode);
                                }
                                catch (Exception ex)
                                {
                                    MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                                }
                                finally
                                {
                                    OutlookUtils.ReleaserUtils.TryRelease(propertyAccessor);
                                }

                                if (rootFolder != null)
                                {
                                    MelvimexCore.Get<ILogger>().LogMessage(
                                        $"Store {i}: {store.DisplayName} found root folder: {rootFolder.Name} in path {rootFolder.FolderPath}", ELogLevel.Info);
                                    MailItem sentmail = null;
                                    // FindFirstMailItemInFolder assigns the found mail through the
                                    // ref argument and leaves it null when the folder has none.
                                    OutlookUtils.FolderUtils.FindFirstMailItemInFolder(rootFolder, ref sentmail);

                                    if (sentmail != null)
                                    {
                                        // The loop does not stop after a match, so a later store
                                        // with the same display name can replace the result. Each
                                        // continue still runs the finally block that releases the
                                        // store and its folder.
                                        if (avoidSOE)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            result = GetSMTPAddressOfSendingUserOfMail(sentmail);
                                            continue;
                                        }
                                    }

                                    // This is reached only when Sent Items holds no mail. A mail
                                    // found in the parent folder is resolved through the
                                    // receiver-side logic of GetSMTPAddressOfNonDraft with no user
                                    // filter.
                                    MAPIFolder folderParent = null;

                                    try
                                    {
                                        folderParent = rootFolder.Parent as MAPIFolder;
                                        OutlookUtils.FolderUtils.FindFirstMailItemInFolder(folderParent, ref sentmail);

                                        if (sentmail != null)
                                        {
                                            result = GetSMTPAddressOfNonDraft(sentmail);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                                    }
                                    finally
                                    {
                                        OutlookUtils.ReleaserUtils.TryRelease(folderParent);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            OutlookUtils.ReleaserUtils.TryRelease(store);
                            OutlookUtils.ReleaserUtils.TryRelease(rootFolder);
                        }
                    }
                }
                finally
                {
                    OutlookUtils.ReleaserUtils.TryRelease(stores);
                }
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Runs co called methods until predicate says that expected value has been found.
        /// </summary>
        private static T RunAndFind<S, T>(IEnumerable<Func<S,T>> source, S value, Func<T, bool> predicate)
        {
            foreach (var method in source)
            {
                var foundValue = TryGetValue(() => method(value));

                if (predicate(foundValue))
                {
                    return foundValue;
                }
            }

            return default;
        }

        /// <summary>
        /// Tries to execute method and catches any error.
        /// </summary>
        private static T TryGetValue<T>(Func<T> method, bool logError = false)
        {
            try
            {
                return method();
            }
            catch (Exception exception)
            {
                if (logError)
                {
                    MelvimexCore.Get<ILogger>().LogException(exception);
                }
            }

            return default;
        }
    }
}
