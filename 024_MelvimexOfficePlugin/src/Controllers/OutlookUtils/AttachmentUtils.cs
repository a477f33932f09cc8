/*
 * Reads the name, size, type and record key of Outlook attachments into AttachmentInfo, saves
 * attachments to a fresh temporary folder, classifies them as embedded, and deletes selected ones
 * from a mail's collection. GetName supplies the name used by GetAttachmentInfo and
 * IsAttachmentEmbedded. GetFilePath builds on GetAttachmentInfo and SaveAttachment, which falls
 * back to writing the attachment's bytes from a MAPI property when SaveAsFile fails. The property
 * accessors and attachment collections obtained here are handed to ReleaserUtils.TryRelease in
 * finally blocks. Most failures are logged through the core logger and turned into a false, null
 * or HasErrors result instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Accounts;
using Melvimex.Internal.Models;
using Melvimex.Internal.Utils;
using Melvimex.OfficePlugin.Models;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Core.Config;
using Melvimex.Common.Utils;
using MAPITag = Melvimex.EMAPITags;
using static Melvimex.ApplicationConstants;
using Outlook = Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
    internal static class AttachmentUtils
    {
        /// <summary>
        /// Returns the attachment's FileName. With useDisplayNameOnFailure set, a COMException from
        /// FileName falls back to DisplayName.
        /// </summary>
        public static AttachmentInfo GetName(Attachment attachment, bool useDisplayNameOnFailure = false)
        {
            // A null attachment yields an info with HasErrors true and no Name.
            if (attachment == null)
                return new AttachmentInfo() {HasErrors = true};

            var attInfo = new AttachmentInfo()
            {
                HasErrors = false
            };

            try
            {
                attInfo.Name = attachment.FileName;
            }
            catch (COMException comException)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogError("FileName property not accessible.", comException);
                // Without the fallback flag, a COMException leaves Name null and HasErrors false;
                // only the general catch below marks an error.
                if (useDisplayNameOnFailure)
                {
                    try
                    {
                        attInfo.Name = attachment.DisplayName;
                        // HasErrors is set even though a name was found, so callers can tell the
                        // name came from DisplayName rather than FileName.
                        attInfo.HasErrors = true;
                        MelvimexCore.Get<Common.Interfaces.ILogger>().LogMessage($"Using DisplayName '{attInfo.Name}' for attachment's Name", ELogLevel.Info);
                    }
                    catch (Exception e)
                    {
                        MelvimexCore.Get<Common.Interfaces.ILogger>().LogError("FileName AND DisplayName are both not accessible.", e);
                        attInfo.HasErrors = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any non-COM exception marks HasErrors and leaves Name unset.
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
                attInfo.HasErrors = true;
            }

            return attInfo;
        }

        /// <summary>
        /// Extension method building the full AttachmentInfo: the name via GetName with DisplayName
        /// fallback, a MelvimexFileIdentifier of name and size, an optional base64 record key as
        /// ID, a MIME type and the attachment type. Exceptions outside the ID lookup propagate
        /// after the property accessor is released.
        /// </summary>
        public static AttachmentInfo GetAttachmentInfo(
            this Outlook.Attachment attachment,
            bool? updateAttachmentId = null)
        {
            Outlook.PropertyAccessor propAccessor = null;
            try
            {
                propAccessor = attachment.PropertyAccessor;
                var attachmentInfo = GetName(attachment, true);

                var extension = GetExtension(attachment);

                // A zero size becomes 1 when the extension is exactly "msg" (case-sensitive, from
                // GetExtension) or the attachment is not an embedded item. For example,
                // "report.pdf" by value with Size 0 gets size 1, while a zero-size embedded item
                // named "note" keeps 0.
                var att = (extension == "msg" ||
                           attachment.Type != OlAttachmentType.olEmbeddeditem) &&
                          attachment.Size == 0
                    ? new MelvimexFileIdentifier(attachmentInfo.Name, 1, string.Empty)
                    : new MelvimexFileIdentifier(attachmentInfo.Name, attachment.Size, string.Empty);

                // An explicit argument wins; null falls back to the system configuration value.
                if (updateAttachmentId ?? SystemConfigurationFacade.CurrentValue.UpdateAttachmentId)
                {
                    try
                    {
                        // The record key is read as bytes and stored base64-encoded, and a
                        // non-byte result leaves an empty ID. A failure here only marks HasErrors
                        // and keeps the rest of the info.
                        att.ID = propAccessor.GetProperty(Mapi.GetPropURI(MAPITag.PR_RECORD_KEY)) is
                            byte[]
                            mailId
                            ? Convert.ToBase64String(mailId)
                            : string.Empty;
                    }
                    catch (Exception e)
                    {
                        attachmentInfo.HasErrors = true;
                        MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
                    }
                }

                attachmentInfo.Identifier = att;
                // The MIME type is derived from the name alone, not from the attachment's content.
                attachmentInfo.MimeType = MimeMapping.GetMimeMapping(attachmentInfo.Name);
                attachmentInfo.AttachmentType = attachment.Type;

                return attachmentInfo;
            }
            finally
            {
                ReleaserUtils.TryRelease(propAccessor);
            }
        }

        /// <summary>
        /// Saves the attachment into a new GUID-named folder under the temp path and returns the
        /// file's full path. It returns null when the name is missing, the name resolves outside
        /// that folder, saving fails, or anything throws (logged).
        /// </summary>
        public static string GetFilePath(this Attachment att, AttachmentInfo attachmentInfo = null)
        {
            try
            {
                if (attachmentInfo == null)
                {
                    attachmentInfo = GetAttachmentInfo(att);
                }
                // Only an error with no usable name aborts; a DisplayName fallback name (HasErrors
                // true but non-blank) is still used.
                if (attachmentInfo.HasErrors && string.IsNullOrWhiteSpace(attachmentInfo.Name))
                {
                    return null;
                }
                var dirPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                GeneralUtils.CreateFolderAndCheckPermissions(dirPath);
                // GetFileName keeps only the last path segment, so a name like "sub\a.txt" becomes
                // "a.txt".
                var fileName = Path.GetFileName(attachmentInfo.Name);
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    return null;
                }
                var filePath = Path.Combine(dirPath, fileName);
                // The folder path is normalised to exactly one trailing separator so the prefix
                // test below cannot match a sibling folder such as "<guid>x".
                var fullDirPath = Path.GetFullPath(dirPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(filePath).StartsWith(fullDirPath, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                // Passing false tries SaveAsFile first and the byte-property fallback second.
                if (SaveAttachment(false, att, filePath))
                {
                    return filePath;
                }
            }
            catch (Exception exception)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(exception);
            }

            return null;
        }

        /// <summary>
        /// Returns true when the string property at this MAPI tag URI is present and non-blank. Any
        /// failure is logged and reported as false.
        /// </summary>
        public static bool HasCID(this Outlook.Attachment attachment)
        {
            if (attachment == null)
                return false;

            Outlook.PropertyAccessor propAccessor = null;
            try
            {
                propAccessor = attachment.PropertyAccessor;
                string value = propAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E") as string;
                return !string.IsNullOrWhiteSpace(value);
            }
            catch (Exception e)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
                return false;
            }
            finally
            {
                ReleaserUtils.TryRelease(propAccessor);
            }
        }

        /// <summary>
        /// Classifies an attachment as embedded when it is a zero-size embedded item whose name
        /// does not end in ".msg". With includeImages, it also counts when its MIME type starts
        /// with "image" and its size is under 500000 bytes. Pass attachmentInfo from
        /// GetAttachmentInfo for the image test to apply.
        /// </summary>
        public static bool IsAttachmentEmbedded(this Outlook.Attachment attachment, bool includeImages, AttachmentInfo attachmentInfo = null)
        {
            if (attachmentInfo == null)
            {
                // Without passed-in info, MimeType comes from GetName alone, which does not set
                // it. AttachmentType is read from the attachment.
                attachmentInfo = GetName(attachment, true);
                try
                {
                    if (attachment != null)
                        attachmentInfo.AttachmentType = attachment.Type;
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
                }
            }

            // Size stays 0 if reading it fails, which can then satisfy the zero-size rule below.
            int size = 0;
            try
            {
                size = attachment.Size; // accessing the size property actually throws an exception if there are no attachments or if the getattachmentcount is not accurate
            }
            catch (Exception e)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
            }

            var isMsg = false;
            var isEmbeddedImage = false;
            try
            {
                isMsg = attachment != null && !string.IsNullOrWhiteSpace(attachmentInfo.Name) &&
                        attachmentInfo.Name.EndsWith(".msg", StringComparison.OrdinalIgnoreCase);
                isEmbeddedImage = includeImages &&
                                  attachment != null &&
                                  !string.IsNullOrWhiteSpace(attachmentInfo.Name) &&
                                  !string.IsNullOrWhiteSpace(attachmentInfo.MimeType) &&
                                  attachmentInfo.MimeType.StartsWith("image",
                                      StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception e)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
            }

            // && binds tighter than ||, so this reads as (zero-size embedded non-msg) or (small
            // image). A 300000-byte image/png with includeImages is embedded; at 600000 bytes it
            // is not, and a zero-size embedded "a.msg" is not.
            return size == 0 && attachmentInfo.AttachmentType == OlAttachmentType.olEmbeddeditem && !isMsg ||
                   isEmbeddedImage && size < 500000;
        }

        /// <summary>
        /// With isAttachmentEmbedded the call goes straight to SaveAttachmentToFile. Otherwise
        /// SaveAsFile is tried here and, on failure, SaveAttachmentToFile, which tries SaveAsFile
        /// again before the byte fallback.
        /// </summary>
        public static bool SaveAttachment(bool isAttachmentEmbedded, Outlook.Attachment attachment, string path)
        {
            if (isAttachmentEmbedded)
            {
                return SaveAttachmentToFile(attachment, path);
            }
            try
            {
                attachment.SaveAsFile(path);
                return true;
            }
            catch (Exception exception)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogError($"Saving attachment as a file in '{path}' failed. Trying to save attachment's bytes to a file using property with tag '0x37010102'. ", exception);
                try
                {
                    return SaveAttachmentToFile(attachment, path);
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the text after the last dot of FileName with its case unchanged, so "a.b.MSG"
        /// yields "MSG". It returns empty when there is no dot, no name, or FileName throws.
        /// </summary>
        private static string GetExtension(Outlook.Attachment attachment)
        {
            try
            {
                return string.IsNullOrWhiteSpace(attachment.FileName) ||
                       !attachment.FileName.Contains('.')
                    ? string.Empty
                    : attachment.FileName.Split(new[] { '.' }).Last();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Tries SaveAsFile, then writes the bytes of the binary MAPI property to the path. If the
        /// property is not a byte array the write throws, which is logged and gives false.
        /// </summary>
        private static bool SaveAttachmentToFile(Outlook.Attachment attachmentToSave, string filePath)
        {
            try
            {
                attachmentToSave.SaveAsFile(filePath);
                return true;
            }
            catch
            {
                Outlook.PropertyAccessor propAccessor = null;
                try
                {
                    propAccessor = attachmentToSave.PropertyAccessor;
                    byte[] imageAsBytes = propAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37010102")
                        as byte[];

                    File.WriteAllBytes(filePath, imageAsBytes);
                    return true;
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
                    return false;
                }
                finally
                {
                    ReleaserUtils.TryRelease(propAccessor);
                }
            }
        }

        /// <summary>
        /// Wraps the single name in a new list, so the overload's removal of matched entries never
        /// reaches the caller.
        /// </summary>
        public static bool RemoveAttachments(this MailItem mailItem, string fileToRemove)
        {
            return RemoveAttachments(mailItem, new List<string> { fileToRemove });
        }
        /// <summary>
        /// A null or empty filesToRemove removes every attachment except inline images. The
        /// Attachments collection fetched here is released after use.
        /// </summary>
        public static bool RemoveAttachments(MailItem mailItem, List<string> filesToRemove = null)
        {
            Outlook.Attachments attachments = null;
            try
            {
                attachments = mailItem.Attachments;
                return RemoveAttachments(attachments, filesToRemove);
            }
            finally
            {
                ReleaserUtils.TryRelease(attachments);
            }
        }

        /// <summary>
        /// Returns true when at least one Delete succeeded. Each entry is matched against an
        /// attachment's FileName first, then its identifier string. Each match is removed from the
        /// caller's list, so a name listed once deletes only the first attachment carrying it.
        /// </summary>
        public static bool RemoveAttachments(Outlook.Attachments attachments, List<string> filesToRemove = null)
        {
            bool attachmentsRemoved = false;
            if (attachments == null || attachments.Count == 0)
            {
                return attachmentsRemoved;
            }
            var removeAllAttachments = filesToRemove == null || filesToRemove.Count == 0;

            var indexesOfAttachmentsToRemove = new List<int>();

            // Outlook collections are 1-based. Indexes are only collected here so that deleting
            // cannot shift positions mid-scan.
            for (var attachmentIndex = 1; attachmentIndex <= attachments.Count; attachmentIndex++)
            {
                Outlook.Attachment attachment = null;
                try
                {
                    attachment = attachments[attachmentIndex];

                    // Attachments that MailItemUtils reports as inline images are kept even when
                    // removing all.
                    if(MailItemUtils.IsAttachmentInlineImage(attachment))
                    {
                        continue;
                    }

                    if (removeAllAttachments)
                    {
                        indexesOfAttachmentsToRemove.Add(attachmentIndex);
                        continue;
                    }

                    if (filesToRemove?.Count > 0)
                    {
                        var attachmentsIdentifier = string.Empty;
                        if(filesToRemove.Any(s => s == attachment.FileName))
                        {
                            attachmentsIdentifier = attachment.FileName;
                        }
                        else
                        {
                            // The identifier is built only when the plain file name did not match;
                            // depending on configuration, building it reads the record key.
                            var attachmentInfo = AttachmentUtils.GetAttachmentInfo(attachment);
                            if (filesToRemove.Any(s => s == attachmentInfo.Identifier.ToString()))
                            {
                                attachmentsIdentifier = attachmentInfo.Identifier.ToString();
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(attachmentsIdentifier))
                        {
                            filesToRemove.Remove(attachmentsIdentifier);
                            indexesOfAttachmentsToRemove.Add(attachmentIndex);
                        }
                    }
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
                }
                finally
                {
                    ReleaserUtils.TryRelease(attachment);
                }
            }

            if (indexesOfAttachmentsToRemove.Count > 0)
            {
                // Deleting from the highest index down keeps the lower collected indexes valid.
                // For matches at 1 and 3, deleting 1 first would move the third attachment to
                // index 2.
                for (var j = indexesOfAttachmentsToRemove.Count - 1; j >= 0; j--)
                {
                    Outlook.Attachment attachment = null;
                    try
                    {
                        var i = indexesOfAttachmentsToRemove[j];
                        attachment = attachments[i];
                        attachment.Delete();
                        attachmentsRemoved = true;
                    }
                    catch (Exception e)
                    {
                        MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
                    }
                    finally
                    {
                        ReleaserUtils.TryRelease(attachment);
                    }
                }
            }

            return attachmentsRemoved;
        }

        /// <summary>
        /// Reads the count through a temporary Attachments object that is released afterwards;
        /// exceptions from mail.Attachments propagate.
        /// </summary>
        public static int GetAttachmentCount(Outlook.MailItem mail)
        {
            Outlook.Attachments attachments = null;
            try
            {
                attachments = mail.Attachments;
                return attachments.Count;
            }
            finally
            {
                ReleaserUtils.TryRelease(attachments);
            }

        }

        /// <summary>
        /// Stops at the first attachment that IsAttachmentEmbedded flags with images excluded, so
        /// only the zero-size embedded-item rule applies. An exception from a single attachment
        /// propagates after that attachment is released.
        /// </summary>
        public static bool HasEmbeddedAttachments(Outlook.MailItem mailItem)
        {
            Outlook.Attachments attachments = null;
            try
            {
                attachments = mailItem.Attachments;
                for (int i = attachments.Count; i > 0; i--)
                {
                    Outlook.Attachment attachment = null;
                    try
                    {
                        attachment = attachments[i];
                        if (IsAttachmentEmbedded(attachment, false))
                        {
                            return true;
                        }
                    }
                    finally
                    {
                        ReleaserUtils.TryRelease(attachment);
                    }
                }
            }
            finally
            {
                ReleaserUtils.TryRelease(attachments);
            }

            return false;
        }
    }
}
