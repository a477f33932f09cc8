/*
 * Keeps the list of files attached to one Outlook message and adds files from local paths, loader
 * tasks, incoming server files, folders to be zipped, or saved preferences. Most add routes check
 * a 50-file cap and reject an identifier that is already present. They then pass through
 * CreateFile, which picks a MelvimexFile factory by which argument is set, and AddFile, which
 * subscribes to the file's change events, stores the file and revalidates the message envelope.
 * RemoveFile undoes this and deletes the file. Change events from files are forwarded as Files
 * changes. Size limits come from system configuration in megabytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Core.Config;
using Melvimex.Files;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Preferences;
using MelvimexCommon = Melvimex.Common;

namespace Melvimex.Internal.Models
{
    public class MelvimexMessageFiles : MelvimexBase, Interfaces.IMelvimexMessageFiles, Files.IMelvimexMessageFiles
    {
        /// <summary>
        /// Removable embedded identifiers collected while parsing the mail; ResetEmbeddedFiles
        /// clears only this list.
        /// </summary>
        private readonly List<IMelvimexFileIdentifier> _embeddedFiles;
        private readonly IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// Non-removable embedded identifiers; nothing in this class clears them.
        /// </summary>
        private readonly List<IMelvimexFileIdentifier> _reallyEmbeddedFiles;
        private readonly List<IMelvimexFile> _files;

        /// <summary>
        /// Set the first time the file-count cap is hit and never reset here, so the warning
        /// appears at most once for each instance.
        /// </summary>
        private bool _warningShown;

        /// <summary>
        /// Lazy concatenation: removable identifiers come first, then non-removable ones, read from
        /// the lists at enumeration time.
        /// </summary>
        public IEnumerable<IMelvimexFileIdentifier> EmbeddedFiles => _embeddedFiles.Concat(_reallyEmbeddedFiles);

        /// <summary>
        /// Files, which should be part of the mail
        /// Including both secured and unsecured files
        /// </summary>
        public IList<IMelvimexFile> Files => _files;

        /// <summary>
        /// All successfully uploaded, secured files, including embedded files from reading pane
        /// </summary>
        public IEnumerable<IMelvimexFile> FilesOnServer => this.Files.Where(f => f.Secured && f.Status == EFileStatus.OnServer && f.Size > 0);

        /// <summary>
        /// Obtain serverIds for all successfully uploaded, secured files
        /// </summary>
        /// <value>Zero or more OnServerID IDs, empty ones excluded</value>
        public IEnumerable<string> ServerIds => this.Files.Where(f => f.Secured && f.Status == EFileStatus.OnServer && f.Size > 0).Select(f => f.OnServerID).WhereNot(string.IsNullOrWhiteSpace);

        /// <summary>
        /// The message is kept for envelope revalidation and the SendWithMelvimex flag, and it is
        /// passed to every file created here.
        /// </summary>
        public MelvimexMessageFiles(IMelvimexMessageOutlookEmail message)
        {
            _files = new List<IMelvimexFile>();
            _embeddedFiles = new List<IMelvimexFileIdentifier>();
            _reallyEmbeddedFiles = new List<IMelvimexFileIdentifier>();
            _message = message;
        }

        /// <summary>
        /// Adds fileIdentifier to the embedded file list
        /// Embedded files are added during parsing of the mail,
        /// And it is need for showing them in the "embedded" message files list
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="isNonRemovable"></param>
        public void AddAsEmbedded(IMelvimexFileIdentifier fileId, bool isNonRemovable = false)
        {
            // The flag only picks the list; the non-removable list is not affected by
            // ResetEmbeddedFiles.
            if (isNonRemovable)
            {
                _reallyEmbeddedFiles.TryAdd(fileId);
            }
            else
            {
                _embeddedFiles.TryAdd(fileId);
            }
        }

        /// <summary>
        /// Builds the identifier from name, size and server id and returns null for a duplicate;
        /// unlike the other public add methods, it does not check the file-count cap.
        /// </summary>
        public IMelvimexFile AddFileFromIncoming(IMelvimexIncomingFile incomingFile)
        {
            var fileIdentifier = new MelvimexFileIdentifier(incomingFile.Name, incomingFile.Size, incomingFile.IdOnServer);
            if (this.Files.Any(f => f.Identifier.Equals(fileIdentifier)))
            {
                return null;
            }

            // The file is rebuilt the way a stored draft file is: with its server id, so TryOpenFileSlot reuses it.
            var preferences = new MelvimexFilePreferences
            {
                Identifier = new MelvimexFileIdPreferences { ID = incomingFile.IdOnServer, Name = incomingFile.Name, Size = incomingFile.Size },
                OnServerID = incomingFile.IdOnServer,
                IsAttachedViaMelvimex = true,
                Removable = true,
                Secured = true
            };
            // AddFile is called without skipUpdate, so a Files change is raised for this single
            // file.
            if (CreateFile(preferences: preferences) is MelvimexFile file)
            {
                AddFile(file);
                return file;
            }

            return null;
        }

        /// <summary>
        /// Add files by path to the files attached by the user
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="isAttachedViaMelvimex"></param>
        /// <param name="isInline"></param>
        /// <returns>IMelvimexFile list - files which are attempted to be uploaded and are not duplicates</returns>
        public IEnumerable<IMelvimexFile> AddFilesByPath(IEnumerable<string> paths, bool isAttachedViaMelvimex = false, bool isInline = false)
        {
            // Holds only the files actually created; duplicates, rejected paths and failures are
            // left out.
            List<IMelvimexFile> filesToUpload = new List<IMelvimexFile>();
            if (paths.Any())
            {
                // The four-argument call with a bool in second place resolves to the private
                // overload, so skipUpdate is true and AddFile raises no event for each file. The
                // single Files change after the loop covers them all. The loop stops at the first
                // path that meets the cap, and any paths after it are ignored.
                foreach (var path in paths)
                {
                    if (CheckFileCount() == false)
                    {
                        break;
                    }

                    // Not skipping message update here, because we should be updating the message anyway since files are being added
                    // (and also so that validations can run by subscribing to the change event, which they need to for some functions to show as expected!)
                    var newFile = AddFileByPath(path, true, isAttachedViaMelvimex, isInline);

                    if (newFile != null)
                    {
                        filesToUpload.Add(newFile);
                    }
                }

                // Only need to trigger once after all files are added
                OnPropertyChanged(EPropertyChanged.Files);
            }

            return filesToUpload;
        }

        /// <summary>
        /// Public single-path entry: a blank path or a full list returns null before any file
        /// checks run. The call below also resolves to the private overload with skipUpdate true,
        /// so the one Files event is raised here, and only when a file was added.
        /// </summary>
        public IMelvimexFile AddFileByPath(string path, bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            if (CheckFileCount() == false)
            {
                return null;
            }

            var file = AddFileByPath(path, true, isAttachedViaMelvimex, isInline, mimeType);
            if (file != null)
            {
                // Not skipping message update here, because we should be updating the message anyway since files are being added
                // (and also so that validations can run by subscribing to the change event, which they need to for some functions to show as expected!)
                OnPropertyChanged(EPropertyChanged.Files);
            }

            return file;
        }

        /// <summary>
        /// The caller supplies the identifier, and the content comes from the given task. The file
        /// is always created secured, and no size limit is checked on this route.
        /// </summary>
        public IMelvimexFile AddFileByLoader(IMelvimexFileIdentifier fileIdentifier, Task<string> fileLoader, bool skipUpdate = false, bool isAttachedViaMelvimex = false)
        {
            if (CheckFileCount() == false)
            {
                return null;
            }

            if (this.Files.Any(f => f.Identifier.Equals(fileIdentifier)))
            {
                return null;
            }

            if (CreateFile(fileIdentifier, fileLoader, secured: true, isAttachedViaMelvimex: isAttachedViaMelvimex) is MelvimexFile file)
            {
                AddFile(file, skipUpdate);
                return file;
            }

            return null;
        }

        /// <summary>
        /// Unlike the private string-path overload, this does not check the size limit or whether
        /// the file is locked or unreadable, and it uses the caller's identifier rather than one
        /// built from the path.
        /// </summary>
        public IMelvimexFile AddFileByPath(IMelvimexFileIdentifier fileIdentifier, string filePath, bool skipUpdate = false, bool isAttachedViaMelvimex = false, string mimeType = null)
        {
            if (CheckFileCount() == false)
            {
                return null;
            }

            if (this.Files.Any(f => f.Identifier.Equals(fileIdentifier)))
            {
                return null;
            }

            if (CreateFile(fileIdentifier, path: filePath, secured: true, isAttachedViaMelvimex: isAttachedViaMelvimex, mimeType: mimeType) is MelvimexFile file)
            {
                AddFile(file, skipUpdate);
                return file;
            }

            return null;
        }

        /// <summary>
        /// Checks run in this order: cap, then total size of every file under the given folders
        /// (which may show the size warning), then emptiness. An empty input passes the size check
        /// because its size is 0 and is then rejected.
        /// </summary>
        public IMelvimexFile AddFolder(IEnumerable<string> paths)
        {
            if (CheckFileCount() == false)
            {
                return null;
            }

            if (IsSizeAllowedToSendViaMelvimex(paths) == false)
            {
                return null;
            }

            if (!paths.Any())
            {
                return null;
            }

            // Naming example: a single path such as C:\docs\Report gives Report.zip. Two paths
            // such as C:\docs\a and C:\docs\b give docs.zip. A first path with no parent, such as
            // a drive root, keeps data.zip.
            string zipName = "data.zip";

            if (paths.Count() == 1)
            {
                zipName = new DirectoryInfo(paths.First()).Name + ".zip";
            }
            else
            {
                var folder = new DirectoryInfo(paths.First());
                if (folder?.Parent != null)
                {
                    zipName = folder.Parent.Name + ".zip";
                }
            }

            // The identifier uses size 0 and the ':'-joined paths as its id. The same selection in
            // the same order counts as a duplicate, but a different order does not.
            var fileIdentifier = new MelvimexFileIdentifier(zipName, 0, string.Join(":", paths));

            if (this.Files.Any(f => f.Identifier.Equals(fileIdentifier)))
            {
                return null;
            }

            if (CreateFile(fileIdentifier, zipFolder: paths, secured: true, isAttachedViaMelvimex: true) is MelvimexFile file)
            {
                // skipUpdate is true, so adding a folder raises no Files change here; only the
                // envelope is revalidated.
                AddFile(file, true);
                return file;
            }

            return null;
        }

        public void RemoveAllSilent()
        {
            // Iterates over a copy because RemoveFile mutates _files. Passing false means
            // FilesRemoved is raised only for files attached through the add-in, while the
            // envelope is still revalidated for each file.
            Files.ToList().Map(f => { RemoveFile(f, false); });
        }

        /// <summary>
        /// A null identifier is logged and ignored. By default, removed files raise FilesRemoved
        /// only if they were attached through the add-in.
        /// </summary>
        public void RemoveFiles(IMelvimexFileIdentifier fileIdentifier, bool shouldTriggerMelvimexModelChanged = false)
        {
            if (fileIdentifier == null)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"Cannot remove files by matching a null {nameof(MelvimexFileIdentifier)}", ELogLevel.Info);
                return;
            }

            // The snapshot from ToList is required because RemoveFile removes from _files while
            // the loop runs.
            foreach (var fileToRemove in _files.Where(f => f.Identifier.Equals(fileIdentifier)).ToList())
            {
                MelvimexCore.Get<ILogger>().LogMessage($"Removing file with Identifier.Name '{fileToRemove.Identifier?.Name}' from {nameof(MelvimexMessageFiles)}'s files", ELogLevel.Info);
                RemoveFile(fileToRemove, shouldTriggerMelvimexModelChanged);
            }
        }

        /// <summary>
        /// Remove files by it's name
        /// </summary>
        /// <returns>Number of files removed</returns>
        public int RemoveFiles(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                MelvimexCore.Get<ILogger>().LogMessage($"Cannot remove files by matching an empty {nameof(name)}", ELogLevel.Info);
                return 0;
            }

            var removedFilesCount = 0;

            // Exact, case-sensitive name match. RemoveFile uses its default true here, so each
            // file raises its own FilesRemoved, and one more FilesRemoved without a file follows
            // below when at least one was removed.
            foreach (var fileToRemove in _files.Where(f => f.Identifier.Name == name).ToList())
            {
                MelvimexCore.Get<ILogger>().LogMessage($"Removing file with Identifier.Name '{fileToRemove.Identifier?.Name}' from {nameof(MelvimexMessageFiles)}'s files", ELogLevel.Info);

                RemoveFile(fileToRemove);
                removedFilesCount++;
            }

            if (removedFilesCount > 0)
            {
                _message.Validation.RevalidateEnvelope();
                OnPropertyChanged(EPropertyChanged.FilesRemoved);
            }
            return removedFilesCount;
        }

        /// <summary>
        /// Only removable embedded identifiers are cleared.
        /// </summary>
        public void ResetEmbeddedFiles()
        {
            _embeddedFiles.Clear();
        }

        #region IMelvimexPreferencesIO

        /// <summary>
        /// Restores files from saved preferences through the preference overload of
        /// CreateAndAddToFiles. This skips the cap and duplicate checks and raises no Files change,
        /// but it revalidates the envelope for each file.
        /// </summary>
        void Files.IMelvimexMessageFiles.ApplyPreferences(MelvimexFilesModulePreferences preferences)
        {
            preferences.Files.Map(f => CreateAndAddToFiles(f));
        }

        void Files.IMelvimexMessageFiles.FillPreferences(MelvimexFilesModulePreferences preferences)
        {
            // A file that is not a MelvimexFile still adds an empty preference entry, keeping one
            // entry for each file.
            preferences.Files = this.Files?
                .Select(file =>
                {
                    var preference = new MelvimexFilePreferences();
                    if (file is MelvimexFile melvimexFile)
                    {
                        melvimexFile.FillPreferences(preference);
                    }

                    return preference;
                })
                .ToList();
        }

        #endregion IMelvimexPreferencesIO

        /// <summary>
        /// Checks duplicates but not the cap; callers that need the cap check it first. The file is
        /// always created secured.
        /// </summary>
        private IMelvimexFile CreateAndAddToFiles(IMelvimexFileIdentifier fileIdentifier, string path, bool skipUpdate = false, bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null)
        {
            if (this.Files.Any(f => f.Identifier.Equals(fileIdentifier)))
            {
                return null;
            }

            if (CreateFile(fileIdentifier, path: path, secured: true, isAttachedViaMelvimex: isAttachedViaMelvimex, isInline: isInline, mimeType: mimeType) is MelvimexFile file)
            {
                AddFile(file, skipUpdate);
                return file;
            }

            return null;
        }

        /// <summary>
        /// When no fileIdentifier is known, e.g. a path selected in UI
        /// </summary>
        private IMelvimexFile AddFileByPath(string path, bool skipUpdate = false, bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null)
        {
            // Only the file name is shown in the dialogs below.
            string fileName = Path.GetFileName(path);

            // The size limit applies only to files attached through the add-in; going over it
            // shows a warning and returns null.
            if (isAttachedViaMelvimex && IsSizeAllowedToSendViaMelvimex(path) == false)
            {
                return null;
            }

            MelvimexFileIdentifier fileIdentifier;
            // The identifier is derived from the path alone.
            fileIdentifier = new MelvimexFileIdentifier(path);

            // A Retry answer breaks out of the switch only, so the loop checks the file again.
            // Every other outcome returns, either the new file or null after showing a dialog.
            while (true)
            {
                switch (GeneralUtils.CheckLocalFileStatus(path))
                {
                    case GeneralUtils.EFileStreamStatus.Ok:
                        return CreateAndAddToFiles(fileIdentifier, path, skipUpdate, isAttachedViaMelvimex, isInline, mimeType);
                    case GeneralUtils.EFileStreamStatus.InUse:
                        var result = _melvimexUIController.ShowInUseFileError(fileName);
                        if (result == System.Windows.Forms.DialogResult.Retry)
                        {
                            break;
                        }
                        return null;
                    case GeneralUtils.EFileStreamStatus.UnauthorizedAccess:
                        _melvimexUIController.ShowUnauthorizedFileAccessWarning(fileName);
                        return null;
                    default:
                        _melvimexUIController.ShowUnknownFileError(fileName);
                        return null;
                }
            }
        }

        /// <summary>
        /// Used only for preferences; skipUpdate true keeps loading from raising change events.
        /// </summary>
        private void CreateAndAddToFiles(MelvimexFilePreferences preferences)
        {
            if (CreateFile(preferences: preferences) is MelvimexFile file)
            {
                AddFile(file, true);
            }
        }

        /// <summary>
        /// Subscribing before the file is stored means status changes from this point are
        /// forwarded. The envelope is revalidated even when skipUpdate suppresses the Files event.
        /// </summary>
        private void AddFile(IMelvimexFile file, bool skipUpdate = false)
        {
            file.PropertyChanged += File_PropertyChanged;
            _files.Add(file);

            if (!skipUpdate)
            {
                // Triggers a model changed event only if file is not part of a preference message,
                // e.g. adding files based on preferences should trigger a message 'load' event instead of a change event
                OnPropertyChanged(EPropertyChanged.Files);
            }

            _message.Validation.RevalidateEnvelope();
        }

        /// <returns>Returns true if we can add another file, based on the maximum number of files allowed</returns>
        private bool CheckFileCount()
        {
            if (this.Files.Count < 50)
            {
                return true;
            }

            if (_warningShown == false)
            {
                _warningShown = true;
                _melvimexUIController.ShowFileCountWarning();
            }

            return false;
        }

        /// <summary>
        /// If fileLoader and path are null, preferences are required
        /// </summary>
        private IMelvimexFile CreateFile(IMelvimexFileIdentifier fileIdentifier = null, Task<string> fileLoader = null, string path = null, bool secured = true, bool? isAttachedViaMelvimex = null, MelvimexFilePreferences preferences = null, IEnumerable<string> zipFolder = null, bool isInline = false, string mimeType = null)
        {
            if (SystemConfigurationFacade.CurrentValue.AreMelvimexAttachmentsEnabled == false)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Uploading files while using mail submission is disabled!", ELogLevel.Error);
            }

            // Attaching through the add-in sets the message to be sent with Melvimex; a false or
            // null value leaves that flag unchanged.
            if (isAttachedViaMelvimex.HasValue && isAttachedViaMelvimex.Value)
            {
                _message.SendWithMelvimex = true;
            }

            if (fileLoader != null)
            {
                return MelvimexFile.CreateWithLoader(_message, fileIdentifier, fileLoader, secured, isAttachedViaMelvimex.GetValueOrDefault(), isInline, mimeType);
            }
            else if (path != null)
            {
                return MelvimexFile.CreateWithPath(_message, fileIdentifier, path, secured, isAttachedViaMelvimex.GetValueOrDefault(), isInline, mimeType);
            }
            else if (preferences != null)
            {
                return MelvimexFile.CreateFromPreferences(_message, preferences);
            }
            else if (zipFolder != null)
            {
                return MelvimexFile.CreateWithZipFolder(_message, fileIdentifier, zipFolder, secured, isAttachedViaMelvimex.GetValueOrDefault(), isInline, mimeType);
            }

            MelvimexCore.Get<ILogger>().LogMessage($"File cannot be created with no fileLoader or path or preferences or zipFolder for the message with MessageID '{_message.MelvimexMessageId}' and conversation ID '{_message.Conversation.OnServerID}'", ELogLevel.Info);
            return null;
        }

        /// <summary>
        /// Every file change is first re-raised as a Files change carrying the sender and
        /// arguments. The envelope is revalidated when a file reaches OnServer, or when Secured
        /// changes and the file is now unsecured or already on the server. A secured file that is
        /// still uploading waits for its status change instead.
        /// </summary>
        private void File_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(EPropertyChanged.Files, sender, e);

            if (sender is IMelvimexFile file && e != null)
            {
                if (e.ChangedProperty == EPropertyChanged.FileStatus && file.Status == EFileStatus.OnServer)
                {
                    _message.Validation.RevalidateEnvelope();
                }
                else if (e.ChangedProperty == EPropertyChanged.Secured)
                {
                    if (!file.Secured || (file.Secured && file.Status == EFileStatus.OnServer))
                    {
                        _message.Validation.RevalidateEnvelope();
                    }
                }
            }
        }

        /// <summary>
        /// The handler is removed before Delete, so any change events raised during deletion are
        /// not forwarded.
        /// </summary>
        private void RemoveFile(IMelvimexFile file, bool shouldTriggerMelvimexModelChanged = true)
        {
            file.PropertyChanged -= File_PropertyChanged;
            _files.Remove(file);
            file.Delete();

            if (shouldTriggerMelvimexModelChanged || file.IsAttachedViaMelvimex)
            {
                OnPropertyChanged(EPropertyChanged.FilesRemoved, file);
            }

            _message.Validation.RevalidateEnvelope();
        }

        private bool IsSizeAllowedToSendViaMelvimex(string filePath)
        {
            return IsSizeAllowedToSendViaMelvimex(new List<string> { filePath });
        }

        /// <summary>
        /// With no configuration, the comparison against 0 is false, so sizes are still summed; the
        /// overload below then treats the missing setting as no limit. Paths that are neither files
        /// nor folders add nothing. A folder adds its own name once and the sizes of all files
        /// beneath it.
        /// </summary>
        private bool IsSizeAllowedToSendViaMelvimex(IEnumerable<string> paths)
        {
            //Ignore size if setting does not impose a limit
            if (SystemConfigurationFacade.CurrentValue?.MaxSizeForAttachmentsToSendSecurely == 0)
            {
                return true;
            }

            long totalSizeInBytes = 0;
            var fileNames = new List<string>();
            foreach (var path in paths)
            {
                if (File.Exists(path))
                {
                    totalSizeInBytes += new FileInfo(path).Length;
                    fileNames.Add(Path.GetFileName(path));
                }
                else if (Directory.Exists(path))
                {
                    fileNames.Add(Path.GetFileName(path));
                    foreach (string filePath in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
                    {
                        totalSizeInBytes += new FileInfo(filePath).Length;
                    }
                }
            }
            // Distinct keeps repeated names from appearing twice in the warning.
            string nameOfPaths = string.Join(", ", fileNames.Distinct());
            return IsSizeAllowedToSendViaMelvimex(totalSizeInBytes, nameOfPaths);
        }

        private bool IsSizeAllowedToSendViaMelvimex(long sizeToCheck, string nameOfPaths)
        {
            // The setting is in megabytes. For example, 25 gives 26,214,400 bytes, so 30,000,000
            // bytes is over the limit and the warning shows 28.6 MB.
            var secureSetting = SystemConfigurationFacade.CurrentValue?.MaxSizeForAttachmentsToSendSecurely ?? 0;

            var secureMaxSizeInBytes = secureSetting * 1024L * 1024L;

            var overLimit = secureSetting != 0 && sizeToCheck > secureMaxSizeInBytes;
            if (overLimit)
            {
                _melvimexUIController.ShowFileSizeToLargeForSecureEmailWarning(nameOfPaths, GetSizeInMb(sizeToCheck), secureSetting);
            }

            return !overLimit;
        }

        private double GetSizeInMb(long bytes)
        {
            // Divides by 1,048,576 and rounds to one decimal; for example, 1,572,864 bytes gives
            // 1.5.
            return Math.Round(bytes / Math.Pow(1024, 2), 1);
        }
    }
}
