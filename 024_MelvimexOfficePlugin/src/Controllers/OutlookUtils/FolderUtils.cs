/*
 * Static helpers over the Outlook object model and Redemption for mail folders: creating a mail
 * item in a given folder, finding a default or named folder, finding the root folder of the store
 * that belongs to an email address, listing mail items by date or body text, and reading a
 * folder's account mode. Each COM object taken here is passed to ReleaserUtils.TryRelease in a
 * finally block, except objects returned to the caller, which the caller then owns. Two static
 * dictionaries act as process-wide caches: one maps an address to its root folder, the other maps
 * a folder EntryID to its account mode. Most folder lookups end in GetFolder, which turns any
 * failure into null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using OfficeOL = Microsoft.Office.Interop.Outlook;
using Redemption;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.Utils;
using Melvimex.Messages;
using Melvimex.Office.Interop.Mail;
using Melvimex.Office.Interop.Messages;
using Melvimex.Office.Interop.Redemption;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.Models;
using Melvimex.OfficePlugin.Utils;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
    static class FolderUtils
    {
        /// <summary>
        /// Cache from an address to its root folder, stored as "EntryID|StoreID". Keys use the
        /// default case-sensitive comparer. Entries are written only by the Sent Items stages of
        /// FindRootFolderForEmailAddress, which also drops an entry whose folder can no longer be
        /// opened.
        /// </summary>
        private static readonly Dictionary<string, string> mailAddressRootFolderDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Cache from a folder EntryID to the account mode of its store. It is filled only after a
        /// successful StoreUtils.GetAccountMode call and is never cleared in this class.
        /// </summary>
        private static readonly Dictionary<string, AccountMode> folderAccountModeDictionary = new Dictionary<string, AccountMode>();

        /// <summary>
        /// Builds an IPM.Note through Redemption in the folder given by folderId and storeId, or in
        /// the session's Drafts folder when folderId is null, then reopens it as an Outlook
        /// MailItem. Any failure is logged at debug level and gives null, so callers must check the
        /// result; a non-null result belongs to the caller.
        /// </summary>
        public static OfficeOL.MailItem CreateMailInFolder(string folderId, string storeId, string senderAddress, string subject, string htmlBody = "", IEnumerable<Recipient> recipients = null, IEnumerable<(string filePath, string fileName)> attachments = null, IEnumerable<MailUserProperty> userProperties = null, DateTime? sentDate = null)
        {
            OfficeOL.MailItem result = null;
            IRDOSession redemptionSession = null;
            IRDOFolder redemptionFolder = null;
            IRDOItems redemptionItems = null;
            IRDOMail redemptionMailCopy = null;
            OfficeOL.AddressEntry senderAddressEntry = null;
            object mapiObject = null;

            try
            {
                redemptionSession = LegacyRedemptionStore.CreateRDOSession();
                // Giving the session Outlook's own MAPI object makes Redemption work inside the
                // profile Outlook is already logged on to; that object is released separately in
                // the finally block.
                mapiObject = OutlookActions.NameSpace.MAPIOBJECT;
                redemptionSession.MAPIOBJECT = mapiObject;

                redemptionFolder = folderId == null ? redemptionSession.GetDefaultFolder(rdoDefaultFolders.olFolderDrafts): redemptionSession.GetFolderFromID(folderId, storeId);

                if (redemptionFolder != null)
                {
                    redemptionItems = redemptionFolder.Items;
                    redemptionMailCopy = redemptionItems.Add("IPM.Note");
                    redemptionMailCopy.SenderEmailAddress = senderAddress;
                    redemptionMailCopy.Subject = subject;
                    redemptionMailCopy.HTMLBody = htmlBody;

                    // Only a supplied sentDate marks the item as sent, and SentOn and ReceivedTime
                    // both get that value, so the mail does not show as an unsent draft.
                    if (sentDate is DateTime sentDatetime)
                    {
                        redemptionMailCopy.Sent = true;
                        redemptionMailCopy.SentOn = sentDatetime;
                        redemptionMailCopy.ReceivedTime = sentDatetime;
                    }

                    // Sender and SentOnBehalfOf are both set from this entry's ID. If that fails,
                    // the error is logged at debug level and the mail is still built with only the
                    // SenderEmailAddress string.
                    senderAddressEntry = AddressEntryUtils.GetAddressEntry(senderAddress);
                    if (senderAddressEntry != null)
                    {
                        try
                        {
                            redemptionMailCopy.Sender = redemptionSession.GetAddressEntryFromID(senderAddressEntry.ID);
                            redemptionMailCopy.SentOnBehalfOf = redemptionSession.GetAddressEntryFromID(senderAddressEntry.ID);
                        }
                        catch (Exception ex) { MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Debug); }
                    }

                    if (recipients != null)
                    {
                        // The returned recipients object is discarded. Failures inside
                        // AddRecipients are logged there and do not stop the mail from being
                        // saved.
                        _ = AddRecipients(recipients, redemptionMailCopy);
                    }
                    if (attachments != null)
                    {
                        AddAttachments(attachments, redemptionMailCopy);
                    }

                    // A new item has no EntryID until its first save, and the message id resolver
                    // below needs one, so the item is saved here first when needed.
                    if (string.IsNullOrWhiteSpace(redemptionMailCopy.EntryID))
                    {
                        redemptionMailCopy.Save();
                    }

                    // The message id is fetched or created from the EntryID before the user
                    // properties are written, because the property store takes that id with them.
                    var melvimexMessageId = MelvimexCore.Get<IMelvimexMessageIdResolver>().GetOrCreate(redemptionMailCopy.EntryID);
                    if (userProperties != null)
                    {
                        AddUserProperties(userProperties.ToList(), redemptionMailCopy, melvimexMessageId);
                    }

                    // The final save runs after the user properties are set and goes through the
                    // retry manager's policy for COMException.
                    MelvimexCore.Get<IRetryManager>().GetPolicyForExceptionHandling<COMException>().Execute(() =>
                    {
                        redemptionMailCopy.Save();
                    });

                    // The Outlook MailItem is looked up by the Redemption item's EntryID and store
                    // EntryID. It is a separate object from redemptionMailCopy, which is released
                    // below.
                    result = MailItemUtils.GetMailItemFromEntryId(redemptionMailCopy.EntryID, redemptionMailCopy.Store.EntryID);
                }
                else
                {
                    MelvimexCore.Get<ILogger>().LogMessage("No folder found to save mail in for " + senderAddress + "(" + subject + ")", ELogLevel.Debug);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Debug);
            }
            finally
            {
                // TryRelease is given every variable, including any still null because an earlier
                // step failed.
                ReleaserUtils.TryRelease(redemptionSession);
                ReleaserUtils.TryRelease(redemptionFolder);
                ReleaserUtils.TryRelease(redemptionItems);
                ReleaserUtils.TryRelease(redemptionMailCopy);
                ReleaserUtils.TryRelease(senderAddressEntry);
                ReleaserUtils.TryReleaseMapiObject(mapiObject);
            }

            return result;
        }

        /// <summary>
        /// Adds each recipient by one of three routes. A blank Address adds by Name. An Address
        /// that passes the email check is added directly. Any other Address is replaced by the
        /// recipient's SmtpAddresses, all with the recipient's Type, added as one batch. An
        /// exception ends the loop, so later recipients are skipped, and is logged as a warning.
        /// </summary>
        private static IRDORecipients AddRecipients(IEnumerable<Recipient> recipients, IRDOMail redemptionMailCopy)
        {
            IRDORecipients redemptionRecipients = null;
            try
            {
                redemptionRecipients = redemptionMailCopy.Recipients;
                foreach (var recipient in recipients)
                {
                    if (!string.IsNullOrWhiteSpace(recipient.Address))
                    {
                        if (GeneralUtils.IsValidEmailAddress(recipient.Address))
                        {
                            MailItemUtils.AddRecipients(redemptionMailCopy, recipient.Address, recipient.Type);
                        }
                        else
                        {
                            // For example, a recipient whose Address is not a valid email but who
                            // has two SmtpAddresses and Type 2 becomes two tuples, each with type
                            // 2.
                            List<(string recipient, int type)> exRecipientTypes = new List<(string recipient, int type)>();
                            foreach (string nextAddress in recipient.SmtpAddresses)
                            {
                                exRecipientTypes.Add((nextAddress, recipient.Type));
                            }
                            MailItemUtils.AddRecipients(redemptionMailCopy, exRecipientTypes);
                        }
                    }
                    else
                    {
                        MailItemUtils.AddRecipients(redemptionMailCopy, recipient.Name, recipient.Type);
                    }
                }
            }
            catch (Exception ex) { MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning); }
            finally
            {
                ReleaserUtils.TryRelease(redemptionRecipients);
            }

            return redemptionRecipients;
        }

        /// <summary>
        /// Adds each attachment from its filePath and releases the new attachment object at once,
        /// since it is not needed after Add. An exception from any Add leaves the loop through the
        /// outer catch, so the remaining files are not attached.
        /// </summary>
        private static void AddAttachments(IEnumerable<(string filePath, string fileName)> attachments, IRDOMail redemptionMailCopy)
        {
            RDOAttachments redemptionAttachments = null;
            try
            {
                redemptionAttachments = redemptionMailCopy.Attachments;
                foreach (var attachment in attachments)
                {
                    RDOAttachment redemptionNewAttachment = null;
                    try
                    {
                        redemptionNewAttachment = redemptionAttachments.Add(attachment.filePath);
                    }
                    finally
                    {
                        ReleaserUtils.TryRelease(redemptionNewAttachment);
                    }
                }
            }
            catch (Exception ex) { MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning); }
            finally
            {
                ReleaserUtils.TryRelease(redemptionAttachments);
            }
        }

        /// <summary>
        /// Converts each property to its Redemption tuple form and passes the whole list to the
        /// user property store in one Set call, together with the message id.
        /// </summary>
        private static void AddUserProperties(List<MailUserProperty> userProperties, IRDOMail redemptionMailCopy, MelvimexMessageId melvimexMessageId)
        {
            MelvimexCore.Get<IUserPropertyStore>().Set(
                    userProperties.ConvertAll(x => x.ToRdoTuple()),
                    redemptionMailCopy,
                    melvimexMessageId);
        }
        
        /// <summary>
        /// Searches folderToSearch, then its subfolders depth-first, for a non-draft mail item and
        /// leaves it in foundMailItem, which the caller then owns. A non-null foundMailItem on
        /// entry makes the call do nothing; this is also how recursion stops once a match is found.
        /// </summary>
        public static void FindFirstMailItemInFolder(OfficeOL.MAPIFolder folderToSearch, ref OfficeOL.MailItem foundMailItem)
        {
            if (foundMailItem == null)
            {
                OfficeOL.Items folderItems = null;
                try
                {
                    MelvimexCore.Get<ILogger>().LogMessage("Search in " + folderToSearch.Name, ELogLevel.Info);
                    folderItems = folderToSearch.Items;
                    // Only the items with the highest indexes are checked, at most ten. With 25
                    // items the loop visits indexes 25 down to 16; with 3 items it visits 3 down
                    // to 1.
                    int aantalOmTeChecken = folderItems.Count > 10 ? 10 : folderItems.Count;
                    for (int i = folderItems.Count; i > (folderItems.Count - aantalOmTeChecken); i--)
                    {
                        try
                        {
                            // An item that is a draft is released and reset to null so the search
                            // goes on. An exception on one item is logged and the next index is
                            // tried.
                            foundMailItem = folderItems[i] as OfficeOL.MailItem;
                            if (!MailStateUtils.IsMailDraft(foundMailItem))
                            {
                                MelvimexCore.Get<ILogger>().LogMessage("First mail item found in " + folderToSearch.Name + ", subject: " + foundMailItem.Subject, ELogLevel.Info);
                                break;
                            }
                            else
                            {
                                ReleaserUtils.TryRelease(foundMailItem);
                                foundMailItem = null;
                            }
                        }
                        catch (Exception ex) { MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Debug); }
                    }
                }
                finally
                {
                    ReleaserUtils.TryRelease(folderItems);
                }

                if (foundMailItem is null)
                {
                    OfficeOL.Folders childFolders = null;
                    try
                    {
                        childFolders = folderToSearch.Folders;
                        // Child folders are visited in index order. The check at the top of each
                        // pass stops the loop once a deeper call has filled foundMailItem.
                        for (int i = 1; i <= childFolders.Count; i++)
                        {
                            if (foundMailItem != null)
                            {
                                break;
                            }

                            OfficeOL.MAPIFolder childfolder = null;
                            try
                            {
                                childfolder = childFolders[i];
                                FindFirstMailItemInFolder(childfolder, ref foundMailItem);
                            }
                            finally
                            {
                                ReleaserUtils.TryRelease(childfolder);
                            }
                        }
                    }
                    finally
                    {
                        ReleaserUtils.TryRelease(childFolders);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the root store ID for the address, opens that store and returns its default
        /// folder of the given type. It returns null when the store ID is blank, the store can't be
        /// opened or the folder lookup fails. The store is released here; the returned folder
        /// belongs to the caller.
        /// </summary>
        public static OfficeOL.MAPIFolder GetDefaultFolder(string emailAddress, OfficeOL.OlDefaultFolders defaultFolderType)
        {
            string exchangeStoreId = StoreUtils.GetRootStoreID(emailAddress);
            if (string.IsNullOrWhiteSpace(exchangeStoreId))
            {
                MelvimexCore.Get<ILogger>().LogMessage("StoreID is null", ELogLevel.Fatal);
                return null;
            }

            OfficeOL.Store exchangeStore = null;
            try
            {
                exchangeStore = StoreUtils.GetStore(exchangeStoreId);

                return GetDefaultFolder(defaultFolderType, exchangeStore);
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogError("Outlook.Store not found: " + ex.Message, ex);
            }
            finally
            {
                ReleaserUtils.TryRelease(exchangeStore);
            }

            return null;
        }

        /// <summary>
        /// Reads the store property that holds the default folder's entry ID, whose tag comes from
        /// SpecialItemUtils for the folder type, and opens the folder from that ID. A null store, a
        /// missing property or a failed open gives null, with a warning and an info message naming
        /// the store.
        /// </summary>
        public static OfficeOL.MAPIFolder GetDefaultFolder(OfficeOL.OlDefaultFolders defaultFolderType, OfficeOL.Store store)
        {
            if (store != null)
            {
                OfficeOL.PropertyAccessor pa = null;
                try
                {
                    pa = store.PropertyAccessor;
                    byte[] data = (byte[])pa.GetProperty(SpecialItemUtils.GetMapiEntryIDForSpecialOutlookItem(defaultFolderType));
                    // The entry ID bytes become an uppercase hex string, two characters per byte,
                    // which is the form GetFolderFromID takes; bytes 0x0A and 0xFF give "0AFF".
                    string folderId = string.Concat(data.Select(x => x.ToString("X2")));

                    return GetFolder(folderId, null);
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                }
                finally
                {
                    ReleaserUtils.TryRelease(pa);
                }

                MelvimexCore.Get<ILogger>().LogMessage($"Store {store.DisplayName} does not have a folder for {defaultFolderType}", ELogLevel.Info);
            }

            return null;
        }

        /// <summary>
        /// After the cache, finds the store's root folder in three stages. First, a store whose
        /// display name is the address. Second, stores in order of name similarity whose Sent Items
        /// hold a mail sent from the address. Third, every store in order, scanning from the Sent
        /// Items folder's parent. Errors outside the per-store handlers are logged, and whatever
        /// sharedFolderToUse holds at that point is returned. The returned folder belongs to the
        /// caller.
        /// </summary>
        public static OfficeOL.MAPIFolder FindRootFolderForEmailAddress(string address)
        {
            OfficeOL.MAPIFolder sharedFolderToUse = null;

            try
            {
                // This is a cache hit from an earlier resolve. If GetFolder now fails, for example
                // because the store was removed, the stale entry is dropped and the stores are searched again.
                mailAddressRootFolderDictionary.TryGetValue(address, out string folderidStoreidToUse);
                if (!string.IsNullOrWhiteSpace(folderidStoreidToUse))
                {
                    // The cached value has the form "EntryID|StoreID", so index 0 is the folder
                    // entry ID and index 1 is the store ID.
                    var folderidStoreid = folderidStoreidToUse.Split(new char[] { '|' });
                    try
                    {
                        sharedFolderToUse = GetFolder(folderidStoreid[0], folderidStoreid[1]);
                        if (sharedFolderToUse != null)
                        {
                            return sharedFolderToUse;
                        }
                        mailAddressRootFolderDictionary.Remove(address);
                    }
                    catch (Exception ex)
                    {
                        MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                        // An exception here returns null at once, without searching the stores,
                        // and the cache entry is kept.
                        return sharedFolderToUse;
                    }
                }

                OfficeOL.Stores stores = null;
                // Maps a store's 1-based index in stores to its similarity score, where lower
                // means closer. It is filled during the first pass and read in the second.
                var distanceDict = new Dictionary<int, int>();
                try
                {
                    stores = StoreUtils.GetStores();
                    for (int counter = 1; counter <= stores.Count; counter++)
                    {
                        OfficeOL.Store store = null;
                        try
                        {
                            store = stores[counter];
                            MelvimexCore.Get<ILogger>().LogMessage("Looking in store " + store.DisplayName, ELogLevel.Info);
                            // Stage one needs a display name that is itself a valid email address
                            // and matches the address exactly, ignoring case. A store found here
                            // is returned at once and, unlike in the later stages, is not written
                            // to the cache.
                            if (GeneralUtils.IsValidEmailAddress(store.DisplayName) && string.Equals(store.DisplayName, address, StringComparison.OrdinalIgnoreCase))
                            {
                                MelvimexCore.Get<ILogger>().LogMessage("Found folder by display name " + store.DisplayName, ELogLevel.Info);
                                sharedFolderToUse = store.GetRootFolder();
                                break;
                            }

                            // Score = 3 × the distance to the local part before "@", plus the
                            // distance to the whole address, both lower-cased, so names close to
                            // the local part rank first. A display name equal to the local part,
                            // with "@domain" 12 characters long, scores 3×0 + 12 = 12; one letter
                            // off, it scores 3×1 + 13 = 16. An address without "@" makes Substring
                            // throw, which ends the search in the outer catch.
                            int distance = 3 * GeneralUtils.ComputeLevenshteinDistance(store.DisplayName.ToLower(), address.Substring(0, address.IndexOf("@")).ToLower()) + GeneralUtils.ComputeLevenshteinDistance(store.DisplayName.ToLower(), address.ToLower());
                            distanceDict[counter] = distance;
                        }
                        finally
                        {
                            ReleaserUtils.TryRelease(store);
                        }
                    }

                    if (sharedFolderToUse is null)
                    {
                        // Stage two visits stores from the lowest score up. OrderBy is stable, so
                        // stores with equal scores keep their index order.
                        foreach (int item in distanceDict.OrderBy(d => d.Value).Select(d => d.Key))
                        {
                            OfficeOL.Store store = null;
                            OfficeOL.PropertyAccessor pa = null;
                            OfficeOL.MAPIFolder sentItemsFolderInStore = null;
                            try
                            {
                                store = stores[item];
                                try
                                {
                                    pa = store.PropertyAccessor;
                                    // Same entry-ID-to-hex step as in GetDefaultFolder, here for
                                    // the store's Sent Items folder, which is opened with the
                                    // store ID.
                                    byte[] data = (byte[])pa.GetProperty(SpecialItemUtils.GetMapiEntryIDForSpecialOutlookItem(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderSentMail));
                                    string folderId = string.Concat(data.Select(x => x.ToString("X2")));
                                    sentItemsFolderInStore = GetFolder(folderId, store.StoreID);

                                    string receivedBy = null;

                                    if (sentItemsFolderInStore != null)
                                    {
                                        OfficeOL.MailItem mailFromStore = null;
                                        try
                                        {
                                            MelvimexCore.Get<ILogger>().LogMessage("Looking for first mail item in " + store.DisplayName, ELogLevel.Info);
                                            // Only the last ten items by index in Sent Items, then
                                            // its subfolders, are examined. The sender SMTP
                                            // address of the first non-draft found must equal the
                                            // address, ignoring case.
                                            FindFirstMailItemInFolder(sentItemsFolderInStore, ref mailFromStore);
                                            if (mailFromStore != null)
                                            {
                                                receivedBy = OutlookEmailAddressUtils.GetSMTPAddressOfSenderOfNonDraft(mailFromStore, null);
                                            }
                                            if (receivedBy != null && string.Equals(receivedBy, address, StringComparison.OrdinalIgnoreCase))
                                            {
                                                MelvimexCore.Get<ILogger>().LogMessage("Found folder " + sentItemsFolderInStore.Name + " in path " + sentItemsFolderInStore.FolderPath, ELogLevel.Info);
                                                sharedFolderToUse = store.GetRootFolder();
                                            }
                                        }
                                        finally
                                        {
                                            ReleaserUtils.TryRelease(mailFromStore);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure in one store is logged, and the loop moves on to
                                    // the next-ranked store.
                                    MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                                }

                                if (sharedFolderToUse != null)
                                {
                                    // Cached as "EntryID|StoreID" so the next call can reopen the
                                    // folder through GetFolder without searching.
                                    mailAddressRootFolderDictionary[address] = sharedFolderToUse.EntryID + "|" + sharedFolderToUse.StoreID;
                                    break;
                                }
                            }
                            finally
                            {
                                ReleaserUtils.TryRelease(store);
                                ReleaserUtils.TryRelease(pa);
                                ReleaserUtils.TryRelease(sentItemsFolderInStore);
                            }
                        }
                    }

                    if (sharedFolderToUse is null)
                    {
                        // Stage three runs only when both earlier stages found nothing. It walks
                        // the stores in index order and searches from the parent of Sent Items, so
                        // sibling folders of Sent Items are scanned too.
                        for (int counter = 1; counter <= stores.Count; counter++)
                        {
                            OfficeOL.Store store = null;
                            OfficeOL.PropertyAccessor pa = null;
                            OfficeOL.MAPIFolder sentFolderInStore = null;
                            OfficeOL.MAPIFolder sentFolderInStoreParent = null;
                            OfficeOL.MailItem foundMailItem = null;

                            try
                            {
                                store = stores[counter];
                                pa = store.PropertyAccessor;
                                byte[] data = (byte[])pa.GetProperty(SpecialItemUtils.GetMapiEntryIDForSpecialOutlookItem(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderSentMail));
                                string folderId = string.Concat(data.Select(x => x.ToString("X2")));
                                sentFolderInStore = GetFolder(folderId, store.StoreID);

                                if (sentFolderInStore != null)
                                {
                                    string receivedBy = null;
                                    sentFolderInStoreParent = sentFolderInStore.Parent as OfficeOL.MAPIFolder;
                                    FindFirstMailItemInFolder(sentFolderInStoreParent, ref foundMailItem);
                                    if (foundMailItem != null)
                                    {
                                        // This stage compares GetSMTPAddressOfNonDraft rather than
                                        // the sender-specific call used in stage two, still
                                        // ignoring case.
                                        receivedBy = OutlookEmailAddressUtils.GetSMTPAddressOfNonDraft(foundMailItem, null);
                                    }
                                    if (receivedBy != null && string.Equals(receivedBy, address, StringComparison.OrdinalIgnoreCase))
                                    {
                                        MelvimexCore.Get<ILogger>().LogMessage("Found folder " + sentFolderInStore.Name + " in path " + sentFolderInStore.FolderPath, ELogLevel.Info);
                                        sharedFolderToUse = store.GetRootFolder();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
                            }
                            finally
                            {
                                ReleaserUtils.TryRelease(store);
                                ReleaserUtils.TryRelease(pa);
                                ReleaserUtils.TryRelease(sentFolderInStore);
                                ReleaserUtils.TryRelease(sentFolderInStoreParent);
                                ReleaserUtils.TryRelease(foundMailItem);
                            }

                            if (sharedFolderToUse != null)
                            {
                                mailAddressRootFolderDictionary[address] = sharedFolderToUse.EntryID + "|" + sharedFolderToUse.StoreID;
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    ReleaserUtils.TryRelease(stores);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }

            return sharedFolderToUse;
        }

        /// <summary>
        /// Returns every MailItem whose httpmail date lies in the inclusive range, collected from
        /// the highest restricted index down. Non-mail items are skipped, exceptions reach the
        /// caller, and the returned items belong to the caller.
        /// </summary>
        public static List<OfficeOL.MailItem> GetMailItemsFromFolder(OfficeOL.MAPIFolder folder, DateTime startDate, DateTime endDate)
        {
            var result = new List<OfficeOL.MailItem>();

            OfficeOL.Items restrictitems = null;

            try
            {
                // Set up the restriction filter to return only items between start date and end date.
                string filter = "@SQL=(\"urn:schemas:httpmail:date\" >= '" + startDate.ToString("g") + "' AND \"urn:schemas:httpmail:date\" <= '" + endDate.ToString("g") + "')";

                restrictitems = folder.Items.Restrict(filter);
                int restrictItemCount = restrictitems.Count;


                for (int i = restrictItemCount; i > 0; i--)
                {
                    OfficeOL.MailItem mailItem = null;
                    mailItem = restrictitems[i] as OfficeOL.MailItem;
                    if (mailItem != null)
                    {
                        result.Add(mailItem);
                    }
                }
            }
            finally
            {
                ReleaserUtils.TryRelease(restrictitems);
            }

            return result;
        }

        public static bool IsInstantSearchEnabled(OfficeOL.MAPIFolder folder)
        {
            OfficeOL.Store folderStore = null;
            try
            {
                folderStore = folder.Store;
                return StoreUtils.IsInstantSearchEnabled(folderStore);
            }
            finally
            {
                ReleaserUtils.TryRelease(folderStore);
            }
        }

        /// <summary>
        /// Returns the MailItems whose text body matches textToSearch, optionally within a date
        /// range, limited to the last maxResults by index and reversed on request. Errors are
        /// logged, and the items gathered so far are returned.
        /// </summary>
        public static List<OfficeOL.MailItem> GetMailItemsFromFolder(OfficeOL.MAPIFolder folder, string textToSearch = null, DateTime startDate = default, DateTime endDate = default, int maxResults = 0, bool reverseOrder = false)
        {
            var result = new List<OfficeOL.MailItem>();

            // Doubling single quotes keeps the text inside the quoted literal of the filter; for
            // example, it's becomes it''s.
            string escapedText = textToSearch?.Replace("'", "''");
            // When the folder's store has instant search, the phrase-match operator is used;
            // otherwise a like with % on both sides matches the text anywhere in the body.
            string filter = IsInstantSearchEnabled(folder) ?
                "@SQL=\"urn:schemas:httpmail:textdescription\" ci_phrasematch '" + escapedText + "'" :
                "@SQL=\"urn:schemas:httpmail:textdescription\" like '%" + escapedText + "%'";

            // The date range is added only when both dates differ from default(DateTime). The
            // whole filter, dates included, is applied only when textToSearch is not blank; a
            // blank text returns the folder's items unfiltered.
            if (startDate != default && endDate != default)
            {
                filter += string.Format(" AND \"urn:schemas:httpmail:date\" >= '{0:g}' AND \"urn:schemas:httpmail:date\" <= '{1:g}'", startDate, endDate);
            }

            OfficeOL.Items restrictitems = null;
            try
            {

                restrictitems = !string.IsNullOrWhiteSpace(textToSearch) ? folder.Items.Restrict(filter) : folder.Items;
                int restrictItemCount = restrictitems.Count;

                // firstItem is the index the loop stops above. With 50 items and maxResults 10 it
                // is 40, so indexes 50 down to 41 are read; with maxResults 0, or 50 and above, it
                // is 0, so all 50 are read.
                int firstItem = restrictItemCount - ((maxResults > 0 && maxResults < restrictItemCount) ? maxResults : restrictItemCount);

                for (int i = restrictItemCount; i > firstItem; i--)
                {
                    OfficeOL.MailItem mailItem = null;
                    try
                    {
                        mailItem = restrictitems[i] as OfficeOL.MailItem;
                        if (mailItem != null)
                        {
                            result.Add(mailItem);
                            mailItem = null;
                        }
                    }
                    finally
                    {
                        // Items added to the result are owned by the caller and are not released
                        // here; only an item left unadded is passed to TryRelease.
                        ReleaserUtils.TryRelease(mailItem);
                    }
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
            finally
            {
                ReleaserUtils.TryRelease(restrictitems);
            }

            // Without reverseOrder the list runs from the highest index down; reversing it gives
            // ascending index order.
            if (reverseOrder)
            {
                result.Reverse();
            }

            return result;
        }

        /// <summary>
        /// Opens a folder from its entry ID, with storeId optional. Any exception, such as an
        /// unknown ID, gives null, so callers only test for null. The namespace reference is
        /// released here; the folder belongs to the caller.
        /// </summary>
        public static OfficeOL.MAPIFolder GetFolder(string folderEntryID, string storeId = null)
        {
            OfficeOL.NameSpace ns = null;
            try
            {
                ns = OutlookActions.NameSpace;
                return ns.GetFolderFromID(folderEntryID, storeId);
            }
            catch
            {
                return null;
            }
            finally
            {
                ReleaserUtils.TryRelease(ns);
            }
        }

        /// <summary>
        /// Reads the account mode of the folder shown in the active explorer and releases that
        /// folder after use. It gives AccountMode.None when there is no current folder or the call
        /// fails.
        /// </summary>
        public static AccountMode GetAccountModeForCurrentFolder()
        {
            OfficeOL.MAPIFolder folder = null;
            try
            {
                folder = GetCurrentFolder();

                if (folder != null)
                {
                    return GetAccountMode(folder);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
            }
            finally
            {
                ReleaserUtils.TryRelease(folder);
            }

            return AccountMode.None;
        }

        /// <summary>
        /// Returns the cached mode for the folder's EntryID when one exists; otherwise it asks
        /// StoreUtils about the folder's store and caches the answer. A null folder or a failed
        /// lookup gives AccountMode.None and caches nothing.
        /// </summary>
        public static AccountMode GetAccountMode(OfficeOL.MAPIFolder folder)
        {
            if (folder == null)
            {
                return AccountMode.None;
            }

            if (folderAccountModeDictionary.ContainsKey(folder.EntryID))
            {
                return folderAccountModeDictionary[folder.EntryID];
            }

            OfficeOL.Store folderStore = null;
            try
            {
                folderStore = folder.Store;
                AccountMode accountMode = StoreUtils.GetAccountMode(folderStore);
                folderAccountModeDictionary[folder.EntryID] = accountMode;
                return accountMode;
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
            }
            finally
            {
                ReleaserUtils.TryRelease(folderStore);
            }

            return AccountMode.None;
        }

        /// <summary>
        /// Returns the active explorer's current folder, which the caller owns, or null when
        /// Outlook has no active explorer or the call fails.
        /// </summary>
        public static OfficeOL.MAPIFolder GetCurrentFolder()
        {
            OfficeOL.Explorer explorer = null;
            try
            {
                explorer = OutlookActions.OutlookApp.ActiveExplorer();
                return explorer?.CurrentFolder;
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning);
            }
            finally
            {
                ReleaserUtils.TryRelease(explorer);
            }
            return null;
        }

        /// <summary>
        /// Searches the store from its root folder using the folder overload. The root folder is
        /// released once the search ends.
        /// </summary>
        public static OfficeOL.MAPIFolder GetFolderByName(OfficeOL.Store store, string folderName)
        {
            OfficeOL.MAPIFolder rootFolder = null;
            OfficeOL.MAPIFolder result = null;

            try
            {
                rootFolder = store.GetRootFolder();
                result = GetFolderByName(rootFolder, folderName);
            }
            finally
            {
                ReleaserUtils.TryRelease(rootFolder);
            }

            return result;
        }

        /// <summary>
        /// Depth-first search for a folder whose Name equals folderName exactly, using ordinal,
        /// case-sensitive comparison; the given folder is returned itself when it matches. A child
        /// is released after its subtree has been searched, while a child whose own name matches is
        /// returned unreleased.
        /// </summary>
        public static OfficeOL.MAPIFolder GetFolderByName(OfficeOL.MAPIFolder folder, string folderName)
        {
            if (folder.Name == folderName)
            {
                return folder;
            }

            OfficeOL.Folders children = null;

            try
            {
                children = folder.Folders;
                if (children != null)
                {
                    for (int i = 1; i <= children.Count; i++)
                    {
                        var child = children[i];

                        if (child.Name == folderName)
                        {
                            return child;
                        }

                        var childFolderByName = GetFolderByName(child, folderName);

                        ReleaserUtils.TryRelease(child);

                        if (childFolderByName != null)
                        {
                            return childFolderByName;
                        }
                    }
                }
            }
            finally
            {
                ReleaserUtils.TryRelease(children);
            }

            return null;
        }

        /// <summary>
        /// Opens the store by ID and searches it from the root. Exceptions from the store lookup or
        /// the search reach the caller, and the store is released in either case.
        /// </summary>
        public static OfficeOL.MAPIFolder GetFolderByName(string rootStoreId, string folderName)
        {
            OfficeOL.Store store = null;
            try
            {
                store = StoreUtils.GetStore(rootStoreId);
                return GetFolderByName(store, folderName);
            }
            finally
            {
                ReleaserUtils.TryRelease(store);
            }
        }
    }
}
