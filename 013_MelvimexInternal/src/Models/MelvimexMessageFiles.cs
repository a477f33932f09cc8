/*
 * Keeps the list of files attached to one message, plus a separate list of embedded file
 * identifiers. Files can be added from a path, a loader task, a zipped set of folders or restored
 * preferences. Each route builds the file through CreateFile and registers it through AddFile,
 * which subscribes to the file's property changes and revalidates the message envelope. Adding
 * paths, loaders or folders first checks the 50-file cap and skips an identifier already in the
 * list. Removal goes through RemoveFile, which unsubscribes, deletes the file and revalidates.
 * Child property changes are re-raised as list-change events, and some also trigger envelope
 * revalidation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Core.Config;
using Melvimex.Files;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Preferences;

namespace Melvimex.Internal.Models
{
    public class MelvimexMessageFiles : MelvimexBase, Interfaces.IMelvimexMessageFiles, Melvimex.Files.IMelvimexMessageFiles
    {
        /// <summary>
        /// Identifiers recorded by AddAsEmbedded and cleared by ResetEmbeddedFiles; they are kept
        /// apart from _files and do not count toward the file cap.
        /// </summary>
        private readonly List<IMelvimexFileIdentifier> _embeddedFiles;

        private readonly IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// In this class, entries are added only by AddFile and removed only by RemoveFile, so each
        /// one stays subscribed to File_PropertyChanged while it is in the list.
        /// </summary>
        private readonly List<IMelvimexFile> _files;

        /// <summary>
        /// Set the first time the cap is hit and never reset in this class, so the count warning
        /// appears at most once per instance while later over-cap additions fail silently.
        /// </summary>
        private bool _warningShown;

        public IEnumerable<IMelvimexFileIdentifier> EmbeddedFiles { get => _embeddedFiles; }
        public IList<IMelvimexFile> Files { get => _files; }
        /// <summary>
        /// A file counts as on the server only if it is secured, has status OnServer and a size
        /// above zero; unsecured or empty files are excluded even when uploaded.
        /// </summary>
        public IEnumerable<IMelvimexFile> FilesOnServer => Files.Where(
            f => f.Secured &&
                f.Status == EFileStatus.OnServer &&
                f.Size > 0);
        /// <summary>
        /// Blank or whitespace server IDs are dropped, so this can yield fewer entries than
        /// FilesOnServer.
        /// </summary>
        public IEnumerable<string> ServerIds => FilesOnServer.Select(
                f => f.OnServerID).WhereNot(string.IsNullOrWhiteSpace);

        public MelvimexMessageFiles(IMelvimexMessageOutlookEmail message)
        {
            _files = new List<IMelvimexFile>();
            _embeddedFiles = new List<IMelvimexFileIdentifier>();
            _message = message;
        }

        public void AddAsEmbedded(IMelvimexFileIdentifier fileId) => _embeddedFiles.TryAdd(fileId);

        /// <summary>
        /// Attach files to the message at the end of the file-structure
        /// </summary>
        /// <param name="paths">A collection of paths</param>
        /// <param name="isInline">Whether the file should be attached as an inline file</param>
        /// <returns>The files that were added to the MelvimexMessageFiles</returns>
        public IEnumerable<IMelvimexFile> AddFilesByPath(IEnumerable<string> paths, bool isAttachedViaMelvimex = false, bool isInline = false)
        {
            var files = new List<IMelvimexFile>();
            // When paths is empty, no list-changed event is raised and an empty list is returned.
            if (paths.Any())
            {
                foreach (var path in paths)
                {
                    // Checked on every pass because each success grows the list. For example, with
                    // 48 files and five paths, two are added and the loop stops at 50.
                    if (!CheckFileCount())
                    {
                        break;
                    }

                    // The named skipUpdate argument selects the private overload, which suppresses
                    // the per-file event so a single FilesListChanged is raised after the loop.
                    var file = AddFileByPath(path, skipUpdate: true, isAttachedViaMelvimex: isAttachedViaMelvimex, isInline: isInline);
                    if (file != null)
                    {
                        files.Add(file);
                    }
                }
                // Raised once whenever paths is non-empty, even if every path was rejected.
                OnPropertyChanged(EPropertyChanged.MelvimexMessageFiles_FilesListChanged);
            }

            return files;
        }

        /// <summary>
        /// Attach a file to the message with a given path by overloading existing AddFileByPath
        /// </summary>
        /// <param name="path">the path of the file</param>
        /// <param name="isAttachedViaMelvimex">whether the file will be attached via melvimex</param>
        /// <param name="isInline">Whether the file should be added as an inline file</param>
        /// <param name="mimeType">The mime type of the file</param>
        /// <returns>The file that was added to the MelvimexMessageFiles</returns>
        public IMelvimexFile AddFileByPath(string path, bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null)
        {
            // Null or blank paths are rejected before the cap check, so they can never trigger the
            // count warning.
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            if (!CheckFileCount())
            {
                return null;
            }

            // skipUpdate is true so AddFile stays quiet; the event below is raised only when a
            // file was actually added.
            var file = AddFileByPath(path, skipUpdate: true, isAttachedViaMelvimex: isAttachedViaMelvimex, isInline: isInline, mimeType);
            if (file != null)
            {
                OnPropertyChanged(EPropertyChanged.MelvimexMessageFiles_FilesListChanged);
            }

            return file;
        }

        /// <summary>
        /// Adds a file by a fileLoader task
        /// </summary>
        public IMelvimexFile AddFileByLoader(IMelvimexFileIdentifier fileIdentifier, Task<string> fileLoader, bool skipUpdate = false, bool isAttachedViaMelvimex = false)
        {
            if (!CheckFileCount())
            {
                return null;
            }

            // A duplicate identifier returns null without a warning or event, the same result as a
            // failed creation.
            if (Files.Any(f => f.Identifier.Equals(fileIdentifier)))
            {
                return null;
            }

            // The as-cast yields null when CreateFile returns nothing, so the file is neither
            // added nor returned.
            var newFile = CreateFile(fileIdentifier: fileIdentifier, fileLoader: fileLoader, isAttachedViaMelvimex: isAttachedViaMelvimex) as MelvimexFile;
            if (newFile != null)
            {
                AddFile(newFile, skipUpdate);
                return newFile;
            }

            return null;
        }

        /// <summary>
        /// Adds a file by a path
        /// </summary>
        /// <param name="mimeType">The mime type of this file</param>
        public IMelvimexFile AddFileByPath(IMelvimexFileIdentifier fileIdentifier, string filePath, bool skipUpdate = false, bool isAttachedViaMelvimex = false, string mimeType = null)
        {
            if (!CheckFileCount())
            {
                return null;
            }

            if (Files.Any(f => f.Identifier.Equals(fileIdentifier)))
            {
                return null;
            }

            var newFile = CreateFile(fileIdentifier: fileIdentifier, path: filePath, isAttachedViaMelvimex: isAttachedViaMelvimex, mimeType: mimeType) as MelvimexFile;
            if (newFile != null)
            {
                AddFile(newFile, skipUpdate);
                return newFile;
            }
            return null;
        }

        /// <summary>
        /// Creates a folder (data.zip) containing all given paths and adds it to the mail
        /// </summary>
        public IMelvimexFile AddFolder(IEnumerable<string> paths)
        {
            if (!CheckFileCount())
            {
                return null;
            }

            // The size check runs before the empty check; for an empty sequence the total is zero,
            // it passes, and the next check returns null.
            if (!IsSizeAllowedToSendViaMelvimex(paths))
            {
                return null;
            }

            if (!paths.Any())
            {
                return null;
            }

            var name = "data.zip";
            // DirectoryInfo is used only for naming and works on file paths too. One path
            // C:\a\docs gives docs.zip and C:\a\x.txt gives x.txt.zip. Several paths starting with
            // C:\a\x.txt give a.zip. A first path with no parent keeps data.zip.
            if (paths.Count() == 1)
            {
                name = new DirectoryInfo(paths.First()).Name + ".zip";
            }
            else
            {
                var nfo = new DirectoryInfo(paths.First());
                if (nfo?.Parent != null)
                {
                    name = nfo.Parent.Name + ".zip";
                }
            }

            // Size 0 and the paths joined with ":" make up the identifier, which the duplicate
            // check below compares with Identifier.Equals.
            var fileIdentificaiton = new MelvimexFileIdentifier(name, 0, string.Join(":", paths));
            if (!Files.Any(f => f.Identifier.Equals(fileIdentificaiton)))
            {
                // A zipped folder is always marked as attached via Melvimex, which also sets
                // SendWithMelvimex on the message.
                var newFile = CreateFile(fileIdentifier: fileIdentificaiton, isAttachedViaMelvimex: true, zipFolder: paths) as MelvimexFile;
                if (newFile != null)
                {
                    // skipUpdate is true, so AddFile raises no FilesListChanged here, although the
                    // envelope is still revalidated.
                    AddFile(newFile, true);
                    return newFile;
                }
            }

            return null;
        }

        /// <summary>
        /// Clears all files without any events and ask-to-remove
        /// </summary>
        public void RemoveAllSilent()
        {
            // Each RemoveFile call gets false, so MelvimexModelChanged is raised only for files
            // attached via Melvimex, and every call still revalidates the envelope.
            Files.Map(f => RemoveFile(f, false));
        }

        /// <summary>
        /// Removes all files with the same identifier than the one passed.
        /// </summary>
        /// <param name="fileIdentifier">The identifier used to match the file that should be removed.</param>
        /// <param name="shouldTriggerMelvimexModelChanged">Whether revalidating and property changed events should be fired when removing the file</param>
        public void RemoveFiles(IMelvimexFileIdentifier fileIdentifier, bool shouldTriggerMelvimexModelChanged = false)
        {
            // A null identifier is logged and ignored rather than matched.
            if (fileIdentifier == null)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogMessage($"Cannot remove files by matching a null MelvimexFileIdentifier");
                return;
            }

            // ToList takes a snapshot so RemoveFile can take entries out of _files while the loop
            // runs.
            var files = _files.Where(f => f.Identifier.Equals(fileIdentifier)).ToList();
            foreach (var file in files)
            {
                MelvimexCore
                    .Get<Common.Interfaces.ILogger>()
                    .LogMessage($"Removing file with Identifier.Name '{file.Identifier?.Name}' from MelvimexMessageFiles's files");

                // With the default false, only files attached via Melvimex raise
                // MelvimexModelChanged, and no extra revalidation follows the loop.
                RemoveFile(file, shouldTriggerMelvimexModelChanged);
            }
        }

        /// <summary>
        /// Removes all files with the same identifier than the one passed.
        /// </summary>
        /// <param name="name">The identifier used to match the file that should be removed.</param>
        /// <returns>count of removed files.</returns>
        public int RemoveFiles(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogMessage($"Cannot remove files by matching an empty name");
                return 0;
            }
            int removedCount = 0;

            // Matches with string ==, an exact case-sensitive comparison of Identifier.Name.
            var files = _files.Where(f => f.Identifier.Name == name).ToList();
            foreach (var file in files)
            {
                MelvimexCore
                    .Get<Common.Interfaces.ILogger>()
                    .LogMessage($"Removing file with Identifier.Name '{file.Identifier?.Name}' from MelvimexMessageFiles's files");

                // Uses the default flag true, so each removal raises MelvimexModelChanged and
                // revalidates; the block after the loop repeats both once more.
                RemoveFile(file);
                removedCount++;
            }

            // Returns 0 with no events when nothing matched the name.
            if (removedCount > 0)
            {
                _message.Validation.RevalidateEnvelope();
                OnPropertyChanged(EPropertyChanged.MelvimexMessageFiles_MelvimexModelChanged);
            }

            return removedCount;
        }

        /// <summary>
        /// Resets the embedded file collection
        /// </summary>
        public void ResetEmbeddedFiles()
        {
            _embeddedFiles.Clear();
        }

        #region IMelvimexMessageFiles Interface implementations

        void Melvimex.Files.IMelvimexMessageFiles.ApplyPreferences(MelvimexFilesModulePreferences preferences)
        {
            // Existing files are kept, and each preference entry is added with no cap or duplicate
            // check, so applying the same preferences twice adds the files again.
            preferences.Files.Map(f =>
            {
                CreateAndAddToFiles(f);
            });
        }

        void Melvimex.Files.IMelvimexMessageFiles.FillPreferences(MelvimexFilesModulePreferences preferences)
        {
            // This replaces preferences.Files. An entry that is not a MelvimexFile yields default
            // preferences.
            preferences.Files = Files?.Select(
                (file) =>
                {
                    // One preference object per file, in list order, so a later ApplyPreferences
                    // restores them in the same order.
                    var filePrefs = new MelvimexFilePreferences();

                    (file as MelvimexFile)?.FillPreferences(filePrefs);

                    return filePrefs;
                })
                .ToList();
        }

        #endregion

        /// <summary>
        /// Creates a file and add it to the internal list if the file did not alredy exists.
        /// </summary>
        private IMelvimexFile CreateAndAddToFiles(IMelvimexFileIdentifier fileIdentifier, string path, bool skipUpdate = false, bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null)
        {
            // Duplicate identifiers are ignored, so re-adding the same path does not create a
            // second entry.
            if (Files.Any(f => f.Identifier.Equals(fileIdentifier)))
            {
                return null;
            }

            var newFile = CreateFile(fileIdentifier: fileIdentifier, path: path, isAttachedViaMelvimex: isAttachedViaMelvimex, isInline: isInline, mimeType: mimeType) as MelvimexFile;
            if (newFile == null)
            {
                return null;
            }

            AddFile(newFile, skipUpdate);
            return newFile;
        }

        private IMelvimexFile AddFileByPath(string path, bool skipUpdate = false, bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null)
        {
            // The file name is used only in the warning and error dialogs below.
            var fileName = Path.GetFileName(path);
            // The size limit applies only to files sent via Melvimex, and it is checked before the
            // file lock is probed.
            if (isAttachedViaMelvimex && !IsSizeAllowedToSendViaMelvimex(path))
            {
                return null;
            }

            // Identity comes from the path alone, so adding the same path twice is caught by the
            // duplicate check in CreateAndAddToFiles.
            IMelvimexFileIdentifier fileIdentification = new MelvimexFileIdentifier(path);
            GeneralUtils.EFileStreamStatus status;
            // Re-probes the file on every pass. Only InUse followed by a Retry answer loops; any
            // other answer or status ends with a dialog and null.
            while ((status = GeneralUtils.CheckLocalFileStatus(path)) != GeneralUtils.EFileStreamStatus.Ok)
            {
                switch (status)
                {
                    case GeneralUtils.EFileStreamStatus.UnauthorizedAccess:
                        _melvimexUIController.ShowUnauthorizedFileAccessWarning(fileName);
                        return null;
                    case GeneralUtils.EFileStreamStatus.InUse:
                        var result = _melvimexUIController.ShowInUseFileError(fileName);
                        if (result == DialogResult.Retry) continue;
                        return null;
                    default:
                        _melvimexUIController.ShowUnknownFileError(fileName);
                        return null;

                }
            }

            return CreateAndAddToFiles(fileIdentification, path, skipUpdate, isAttachedViaMelvimex, isInline, mimeType);
        }

        /// <summary>
        /// Loader, path and zip source are all null, so CreateFile takes the preferences branch,
        /// and the file is added without a list-changed event.
        /// </summary>
        private void CreateAndAddToFiles(MelvimexFilePreferences preferences)
        {
            bool secured = true;
            // isAttachedViaMelvimex is left null, so restoring a file never forces SendWithMelvimex.
            if (CreateFile(null, null, null, secured, null, preferences) is MelvimexFile newFile)
            {
                AddFile(newFile, true);
            }
        }

        /// <summary>
        /// Subscribes before inserting, so no change raised by the file after it joins the list is
        /// missed.
        /// </summary>
        private void AddFile(IMelvimexFile file, bool skipUpdate = false)
        {
            file.PropertyChanged += File_PropertyChanged;
            _files.Add(file);

            if (!skipUpdate)
            {
                OnPropertyChanged(EPropertyChanged.MelvimexMessageFiles_FilesListChanged);
            }

            // Revalidates even when skipUpdate is true, so batched and silent additions still keep
            // the envelope current.
            _message.Validation.RevalidateEnvelope();
        }

        private bool CheckFileCount()
        {
            // At 50 or more files, adding is refused; with 49 present one more is allowed,
            // reaching 50.
            if (Files.Count >= 50)
            {
                if (!_warningShown)
                {
                    _warningShown = true;
                    _melvimexUIController.ShowFileCountWarning();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks the first non-null source in the order loader, path, preferences, zip folder. If
        /// none is given, it logs with the message and conversation IDs and returns null.
        /// </summary>
        private IMelvimexFile CreateFile(IMelvimexFileIdentifier fileIdentifier = null, Task<string> fileLoader = null, string path = null, bool secured = true, bool? isAttachedViaMelvimex = null, MelvimexFilePreferences preferences = null, IEnumerable<string> zipFolder = null, bool isInline = false, string mimeType = null)
        {
            // Disabled attachments only log a warning; creation still goes ahead.
            if (!SystemConfigurationFacade.CurrentValue.AreMelvimexAttachmentsEnabled)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogMessage("Uploading files while using mail submission is disabled!", Common.Types.ELogLevel.Warning);
            }

            // Only an explicit true sets SendWithMelvimex; false or null leave the message's
            // current value unchanged.
            if (isAttachedViaMelvimex.HasValue && isAttachedViaMelvimex == true)
            {
                _message.SendWithMelvimex = true;
            }

            if (fileLoader != null)
            {
                // GetValueOrDefault turns a null flag into false for the file itself.
                return MelvimexFile.CreateWithLoader(_message, fileIdentifier, fileLoader, secured, isAttachedViaMelvimex.GetValueOrDefault(), isInline, mimeType);
            }

            if (path != null)
            {
                return MelvimexFile.CreateWithPath(_message, fileIdentifier, path, secured, isAttachedViaMelvimex.GetValueOrDefault(), isInline: isInline, mimeType: mimeType);
            }

            if (preferences != null)
            {
                return MelvimexFile.CreateFromPreferences(_message, preferences);
            }

            if (zipFolder != null)
            {
                return MelvimexFile.CreateWithZipFolder(_message, fileIdentifier, zipFolder, secured, isAttachedViaMelvimex.GetValueOrDefault(), isInline, mimeType);
            }

            MelvimexCore.Get<Common.Interfaces.ILogger>()
                .LogMessage($"File cannot be created with no fileLoader or path or preferences or zipFolder for the message with MessageID '{_message.MelvimexMessageId}' and conversation ID '{_message.Conversation.OnServerID}'");
            return null;
        }

        /// <summary>
        /// Every child change is re-raised as FilesListChanged, with the original sender and
        /// arguments, before any revalidation.
        /// </summary>
        private void File_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(EPropertyChanged.MelvimexMessageFiles_FilesListChanged, sender, e);
            if (sender is IMelvimexFile file)
            {
                // Preference changes matter only once the file is on the server; other statuses
                // skip revalidation here.
                if (e?.ChangedProperty == EPropertyChanged.MelvimexFile_FilePreferencesChanged && file.Status == EFileStatus.OnServer)
                {
                    _message.Validation.RevalidateEnvelope();
                }

                // We need to check for the status, as some attachment couldn't be uploaded thus they are not added to the files in the email.
                // We only need to revalidate for the attachments that are actually in the email
                else if (e?.ChangedProperty == EPropertyChanged.MelvimexFile_ValidateEnvelope)
                {
                    // This amounts to unsecured, or secured with status OnServer; secured files
                    // that are not on the server are ignored.
                    if (!file.Secured
                        || (file.Secured && file.Status == EFileStatus.OnServer))
                    {
                        _message.Validation.RevalidateEnvelope();
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes first so events raised while the file is removed or deleted are not
        /// forwarded.
        /// </summary>
        private void RemoveFile(IMelvimexFile file, bool shouldTriggerMelvimexModelChanged = true)
        {
            file.PropertyChanged -= File_PropertyChanged;
            _files.Remove(file);
            file.Delete();

            // Removing a file attached via Melvimex always raises MelvimexModelChanged, whatever the
            // flag says.
            if (shouldTriggerMelvimexModelChanged || file.IsAttachedViaMelvimex)
            {
                OnPropertyChanged(EPropertyChanged.MelvimexMessageFiles_MelvimexModelChanged, file);
            }
            // Revalidation runs on every removal, including the silent ones.
            _message.Validation.RevalidateEnvelope();
        }

        private bool IsSizeAllowedToSendViaMelvimex(string filePath)
        {
            return IsSizeAllowedToSendViaMelvimex(new List<string> { filePath });
        }

        private bool IsSizeAllowedToSendViaMelvimex(IEnumerable<string> paths)
        {
            // A configured limit of 0 disables the check. If CurrentValue is null the comparison
            // is false, but the later ?? 0 still treats it as no limit.
            if (SystemConfigurationFacade.CurrentValue?.MaxSizeForAttachmentsToSendSecurely == 0)
            {
                return true;
            }
            long sizeToCheck = 0;
            var names = new List<string>();
            foreach (var path in paths)
            {
                // Paths that are neither an existing file nor a directory add nothing to the size
                // or the name list.
                if (File.Exists(path))
                {
                    sizeToCheck += new FileInfo(path).Length;
                    names.Add(Path.GetFileName(path));
                }
                else if (Directory.Exists(path))
                {
                    names.Add(Path.GetFileName(path));
                    // A directory counts the total of all files under it, recursively, while only
                    // the directory's own name is shown.
                    foreach (var file in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
                    {
                        sizeToCheck += new FileInfo(file).Length;
                    }
                }
            }

            // Duplicate names are collapsed for the warning text only; their sizes were all
            // counted.
            var nameOfPaths = string.Join(", ", names.Distinct());
            return IsSizeAllowedToSendViaMelvimex(sizeToCheck, nameOfPaths);
        }

        private bool IsSizeAllowedToSendViaMelvimex(long sizeToCheck, string nameOfPaths)
        {
            var maxFileSizeForMelvimexInMb = SystemConfigurationFacade.CurrentValue?.MaxSizeForAttachmentsToSendSecurely ?? 0;
            // The limit is configured in megabytes, and the 1024L factors make the product a long.
            // For example, 25 MB gives 26,214,400 bytes.
            var maxFileSizeForMelvimexInBytes = maxFileSizeForMelvimexInMb * 1024L * 1024L;
            // A total exactly equal to the limit is allowed; only a strictly larger total is
            // rejected.
            bool sizeToBig = maxFileSizeForMelvimexInBytes != 0 && sizeToCheck > maxFileSizeForMelvimexInBytes;

            if (sizeToBig)
            {
                _melvimexUIController.ShowFileSizeToLargeForSecureEmailWarning(nameOfPaths, GetSizeInMb(sizeToCheck), maxFileSizeForMelvimexInMb);
            }

            return !sizeToBig;
        }

        private double GetSizeInMb(long bytes)
        {
            // Converts bytes to megabytes with one decimal. For example, 5,767,168 bytes gives 5.5
            // and 3,000,000 bytes gives 2.9.
            return Math.Round(bytes / Math.Pow(1024, 2), 1);
        }
    }
}
