/*
 * Models one attachment of an Outlook message and uploads it to the server before the message is
 * sent. The public factories supply the content in one of three ways: a path, an async loader, or
 * a set of folders zipped on the fly. Each factory then calls UpdateProperties, which subscribes
 * to the message's PropertyChanged and calls UpdateAccount. UpdateAccount, through ResetFile,
 * StartUploading and CheckAndUpload, queues DoUpload on a cancelable task. DoUpload looks for an
 * existing server slot, opens a stream, creates a slot if needed and sends the bytes as a single
 * POST or as parallel multipart chunks, then sets Status and schedules delayed retries. Delete,
 * Close and message events cancel the running upload, remove local copies and ask the server to
 * drop the slot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Ionic.Zip;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Communication;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Resources.FilesOut;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart.PartById;
using Melvimex.Core;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Messages;
using Melvimex.Preferences;
using Melvimex.Validation;
using ContentPostRequestParameter = Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Content.PostRequestParameter;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// Upload state here is shared between the caller's thread, the upload queue task, the loader
    /// continuation and the zip and stream progress callbacks. That is why _status and _deleted are
    /// volatile and why the upload and progress paths take their own locks.
    /// </summary>
    public sealed class MelvimexFile : MelvimexViolationBase, IMelvimexFile
    {
        /// <summary>
        /// Unsecured sending is allowed only when the message is not sent with Melvimex and the file
        /// was not attached through it.
        /// </summary>
        public bool AllowUnsecured => !Message.SendWithMelvimex && !IsAttachedViaMelvimex;

        /// <summary>
        /// _uploadFileRetryCounter only grows in RestartUploading, so the automatic 2 s retries
        /// scheduled by DoUpload do not use up this limit. Example: after the eleventh
        /// RestartUploading call the counter is 11, CanRetry is false, and DoUpload's finally block
        /// moves a failed file to UploadFailedCannotRetry.
        /// </summary>
        public bool CanRetry => Status == EFileStatus.UploadFailedCanRetry && !(_uploadFileRetryCounter > 10);

        /// <summary>
        /// UpdateProperties stores a copy of the identifier passed in. CreateZipLoader replaces it
        /// again with one that carries the measured archive size, because StartUploading reloads
        /// Size from Identifier.Size.
        /// </summary>
        public IMelvimexFileIdentifier Identifier { get; private set; }

        public bool IsAttachedViaMelvimex
        {
            get;
            private set;
        }

        public bool IsEmbedded
        {
            get;
            set;
        }

        public bool IsInline
        {
            get;
            set;
        }

        public bool IsSaved
        {
            get;
            set;
        }

        public string OnServerID
        {
            get;
            set;
        }

        public WeakEventHandler<UploadProgressEventArgs> OnUploadProgressChangedWeak
        {
            get;
            set;
        }

        public bool Removable
        {
            get;
            set;
        }

        /// <summary>
        /// Needs both the creation flag, which MarkForDeletion clears, and monitoring on the
        /// message. StartUploading, DoUpload and FillPreferences read this combined value.
        /// ResetFile checks only _secured before starting.
        /// </summary>
        public bool Secured => _secured && Message.MonitoringEnabled;

        /// <summary>
        /// StartUploading starts this from Identifier.Size, and CreateStream or the zip loader
        /// replaces it with real byte counts. A value of 0 makes CheckAndUpload mark the file
        /// OnServer without sending anything, and makes GetViolations add the empty-file warning.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Divides bytes by 1024², e.g. 5,242,880 bytes gives 5.0.
        /// </summary>
        public double SizeInMb => Size / Math.Pow(1024, 2);

        /// <summary>
        /// The setter logs and raises PreSending only when the value really changes. Assigning the
        /// current status again does nothing. The setter can run on the upload task or zip thread,
        /// so listeners get the notification on that thread.
        /// </summary>
        public EFileStatus Status
        {
            get => _status;
            private set
            {
                if (_status != value)
                {
                    MelvimexCore.Get<ILogger>().LogMessage($"Changing Status from {_status} to {value} for file with Identifier.Name '{Identifier?.Name}'. Secured is {Secured}. IsUploaded is {IsUploaded}. ", ELogLevel.Info);
                    _status = value;
                    OnPropertyChanged(EPropertyChanged.PreSending);
                }
            }
        }

        /// <summary>
        /// Holds a fraction from 0 to 1. The event is read into a local first so that a handler
        /// removed on another thread between the null check and the call cannot cause a null
        /// invocation. Progress is reported only while the message is active.
        /// UploadProgressWeakEventManager listens to this same event.
        /// </summary>
        public double UploadProgress
        {
            get => _uploadProgress;

            private set
            {
                if (_uploadProgress != value)
                {
                    _uploadProgress = value;
                    var onUploadProgressChanged = OnUploadProgressChanged;
                    if (onUploadProgressChanged != null)
                    {
                        if (Message?.IsActive ?? false)
                        {
                            onUploadProgressChanged(this, new UploadProgressEventArgs
                            {
                                Progress = value
                            });
                        }
                    }
                }
            }
        }

        public double UpLoadSpeed { get; private set; }

        public event EventHandler<UploadProgressEventArgs> OnUploadProgressChanged;

        /// <summary>
        /// True only when the file is secured and the server confirmed a finished upload, either in
        /// DoUpload or in TryOpenFileSlot.
        /// </summary>
        public bool IsUploaded => Secured && Status == EFileStatus.OnServer;

        public string Path { get; private set; }

        public string FileType { get; private set; }

        /// <summary>
        /// Only the static factories call this, and each of them follows it with UpdateProperties.
        /// Every StartNew and Cancel for this file goes through the one CancelableTask created
        /// here, so cancelling it stops whatever upload is queued or running for the file.
        /// </summary>
        private MelvimexFile(IMelvimexMessageOutlookEmail message) :
            base(message)
        {
            _uploadRetryCounter = 0;
            _uploadFileRetryCounter = 0;
            _deleted = false;
            Removable = true;
            _uploadTask = new CancelableTask("UploadQueue");
            _uploadLock = new object();
            OnUploadProgressChangedWeak =
                new WeakEventHandler<UploadProgressEventArgs>(this);
        }

        /// <summary>
        /// The three public factories differ only in how content is supplied. Because
        /// UpdateProperties ends with UpdateAccount, a secured file can begin uploading before the
        /// factory returns.
        /// </summary>
        public static IMelvimexFile CreateWithPath(IMelvimexMessageOutlookEmail message,
            IMelvimexFileIdentifier identifier, string path, bool secured, bool isAttachedViaMelvimex = false,
            bool isInline = false, string mimeType = null)
        {
            var file = CreateFile(message, isInline, mimeType);
            file.UpdateProperties(identifier, secured, isAttachedViaMelvimex, path: path);
            return file;
        }

        /// <summary>
        /// The loader yields the local path later. StartUploading waits for it with a continuation
        /// and uses it at most once.
        /// </summary>
        public static IMelvimexFile CreateWithLoader(IMelvimexMessageOutlookEmail message,
            IMelvimexFileIdentifier identifier, Task<string> fileLoader, bool secured,
            bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null)
        {
            var file = CreateFile(message, isInline, mimeType);
            file.UpdateProperties(identifier, secured, isAttachedViaMelvimex, fileLoader);
            return file;
        }

        /// <summary>
        /// The loader zips the folders once only to measure the archive size, then resolves to the
        /// folder paths joined by '|'. isZip makes CreateStream build the archive again while it is
        /// being read for upload.
        /// </summary>
        public static IMelvimexFile CreateWithZipFolder(IMelvimexMessageOutlookEmail message,
            IMelvimexFileIdentifier identifier, IEnumerable<string> zipFolder, bool secured, bool isAttachedViaMelvimex = false,
            bool isInline = false, string mimeType = null)
        {
            var file = CreateFile(message, isInline, mimeType);
            file.UpdateProperties(identifier, secured, isAttachedViaMelvimex, file.CreateZipLoader(zipFolder), isZip: true);
            return file;
        }

        /// <summary>
        /// Subscriptions go through the weak event manager, so a listener such as a view is not
        /// kept alive by this file.
        /// </summary>
        void IWeakEventHandlerSource<UploadProgressEventArgs>.AddHandler(EventHandler<UploadProgressEventArgs> handler)
        {
            UploadProgressWeakEventManager.AddHandler(this, handler);
        }

        /// <summary>
        /// The base close runs first, then DoDelete removes the local copy. The server slot is
        /// removed only when the file is unsaved.
        /// </summary>
        public override async Task Close()
        {
            await base.Close();
            DoDelete();
        }

        /// <summary>
        /// _deleted is set before DoDelete, so RemoveFromServer runs even for a saved file. A zip
        /// build already running sees the flag and cancels its save.
        /// </summary>
        public void Delete()
        {
            CancelCurrentUploading();
            _deleted = true;
            DoDelete();
        }

        /// <summary>
        /// Only cancels and clears _secured. Secured then reads false, so later attempts end early
        /// in StartUploading and DoUpload. Nothing is removed from disk or server here.
        /// </summary>
        public void MarkForDeletion()
        {
            CancelCurrentUploading();
            _secured = false;
        }

        /// <summary>
        /// Opens the file with its associated program through the shell. A failure to start is only
        /// logged, so callers never see an exception.
        /// </summary>
        public void OpenFile()
        {
            if (!string.IsNullOrWhiteSpace(Path) && File.Exists(Path))
            {
                try
                {
                    Process.Start(Path);
                }
                catch
                {
                    _melvimexLogReporter.LogMessage($"Could not open file with Identifier.ID '{Identifier?.ID}'", ELogLevel.Info);
                }
            }
        }

        /// <summary>
        /// Removal goes through the message's file list using this file's identifier. Files created
        /// with Removable false stay attached.
        /// </summary>
        public void RemoveFromMessage()
        {
            if (Message != null && Removable)
            {
                Message.MessageFiles.RemoveFiles(Identifier, true);
            }
        }

        void IWeakEventHandlerSource<UploadProgressEventArgs>.RemoveHandler(EventHandler<UploadProgressEventArgs> handler)
        {
            UploadProgressWeakEventManager.RemoveHandler(this, handler);
        }

        /// <summary>
        /// The counter increases before the checks, so even calls ignored because an upload is
        /// running count toward the limit of 10. Example: with the counter at 10, the next call
        /// makes it 11 and returns, and CanRetry is false from then on. A log entry is written on
        /// every fifth retry, i.e. the 5th and 10th.
        /// </summary>
        public void RestartUploading(string filePath = null)
        {
            _uploadFileRetryCounter++;
            if (Status == EFileStatus.Uploading)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"File with Identifier.Name '{Identifier?.Name}' is currently being uploaded. ", ELogLevel.Info);
                return;
            }
            if (_uploadFileRetryCounter > 10)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"Upload counter for file with Identifier.Name '{Identifier?.Name}' is {_uploadFileRetryCounter}. It has reached the maximum retries of {10} for uploading.", ELogLevel.Info);
                return;
            }

            if (_uploadFileRetryCounter % 5 == 0)
            {
                _melvimexLogReporter.LogMessage($"Retrying upload for file with Identifier.Name '{Identifier?.Name}' for the {_uploadFileRetryCounter} time", ELogLevel.Info);
            }

            if (filePath != null)
            {
                Path = filePath;
            }

            // With default arguments this sets Status to Local and progress to 0, and queues a new
            // upload if the file is still secured.
            ResetFile();
        }

        /// <summary>
        /// Rebuilds a file from saved preferences with no loader and as a non-zip file. The saved
        /// Path and OnServerID are kept, so TryOpenFileSlot can find an upload that already
        /// finished instead of sending the bytes again.
        /// </summary>
        internal static IMelvimexFile CreateFromPreferences(IMelvimexMessageOutlookEmail message,
            MelvimexFilePreferences preferences)
        {
            MelvimexCore.Get<ILogger>().LogMessage($"Creating file with preferences: {preferences}", ELogLevel.Info);
            var file = new MelvimexFile(message)
            {
                IsInline = preferences.IsInline,
                IsEmbedded = preferences.IsEmbedded,
                Removable = preferences.Removable,
            };
            file.UpdateProperties(new MelvimexFileIdentifier(preferences.Identifier.Name, preferences.Identifier.Size, preferences.Identifier.ID), preferences.Secured, preferences.IsAttachedViaMelvimex, null, preferences.Path, preferences.OnServerID);

            return file;
        }

        /// <summary>
        /// The counterpart of CreateFromPreferences. It stores the effective Secured value, so a
        /// file saved while monitoring is off comes back unsecured.
        /// </summary>
        internal void FillPreferences(MelvimexFilePreferences preferences)
        {
            preferences.Identifier = new MelvimexFileIdPreferences
            {
                ID = Identifier.ID,
                Name = Identifier.Name,
                Size = Identifier.Size
            };
            preferences.IsAttachedViaMelvimex = IsAttachedViaMelvimex;
            preferences.IsEmbedded = IsEmbedded;
            preferences.IsInline = IsInline;
            preferences.OnServerID = OnServerID;
            preferences.Path = Path;
            preferences.Removable = Removable;
            preferences.Secured = Secured;
        }

        /// <summary>
        /// A zero Size adds one non-blocking, internal warning for this file on top of the base
        /// violations. Otherwise only the base list is returned.
        /// </summary>
        protected override IEnumerable<IMelvimexValidationAction> GetViolations()
        {
            if (Size == 0)
            {
                return base.GetViolations().Concat(new List<IMelvimexValidationAction>
                {
                    new MelvimexValidationAction(Message)
                    {
                        Details =
                            "This file is empty and will not be added to the message",
                        ActionType = ActionType.Warning,
                        Blocking = false,
                        ForItems = new List<IMelvimexViolationBase>
                        {
                            this
                        },
                        Id = "custom:emptyFile",
                        Internal = true,
                        Name = "Empty file"
                    }
                });
            }
            return base.GetViolations();
        }

        private void CancelCurrentUploading()
        {
            _uploadTask.Cancel();
        }

        private void DoDelete()
        {
            // Cancelling first stops a running upload from reopening the file that is about to be
            // deleted.
            CancelCurrentUploading();
            // Files attached via Melvimex are left on disk. Only local copies are deleted, and Path
            // is cleared even if deleting fails.
            if (!IsAttachedViaMelvimex && !string.IsNullOrWhiteSpace(Path))
            {
                try
                {
                    if (File.Exists(Path))
                    {
                        File.Delete(Path);
                    }
                    MelvimexCore.Get<ILogger>().LogMessage($"File with Identifier.ID '{Identifier?.ID}' was removed", ELogLevel.Info);
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<ILogger>().LogException(e);
                }
                finally
                {
                    Path = null;
                }
            }

            // Saved files keep their server slot unless Delete set _deleted.
            if (!IsSaved || _deleted)
            {
                RemoveFromServer();
            }

            // Undoes the subscription added in UpdateProperties, so the message no longer drives
            // this file after deletion.
            Message.PropertyChanged -= Message_PropertyChanged;
        }

        /// <summary>
        /// Each call adds another PropertyChanged handler, so it runs once per instance, from the
        /// factories. The trailing UpdateAccount resets the file for the current account and may
        /// start the first upload at once.
        /// </summary>
        private void UpdateProperties(IMelvimexFileIdentifier identifier,
            bool secured, bool isAttachedViaMelvimex, Task<string> fileLoader = null, string path = null,
            string onServerId = null, bool isZip = false)
        {
            Identifier = new MelvimexFileIdentifier(identifier);
            _fileLoader = fileLoader;
            _secured = secured;
            IsAttachedViaMelvimex = isAttachedViaMelvimex;
            Path = path;
            OnServerID = onServerId;
            _isZip = isZip;
            Message.PropertyChanged += Message_PropertyChanged;
            UpdateAccount();
        }

        /// <summary>
        /// For a zip, a background task writes the archive into a CopyStream and the caller gets
        /// its reading side, so the archive is never stored on disk. Errors in that task are only
        /// logged. For a plain file, FileShare.ReadWrite lets a file that another program still has
        /// open for writing be read, and Size is updated to the file's actual length.
        /// </summary>
        private Stream CreateStream()
        {
            if (_isZip)
            {
                var copyStream = new CopyStream(Size);
                _melvimexTaskScheduler.StartTask(() =>
                {
                    using (var z = new ZipFile())
                    {
                        try
                        {
                            z.UseZip64WhenSaving = Zip64Option.Always;
                            // Splits the '|'-joined folder list produced by CreateZipLoader. A
                            // single folder goes to the archive root, and several folders each go
                            // under their own directory name.
                            var paths = Path.Split('|');
                            foreach (var path in paths)
                            {
                                if (paths.Length == 1)
                                {
                                    z.AddDirectory(path);
                                }
                                else
                                {
                                    var dirinfo = new DirectoryInfo(path);
                                    z.AddDirectory(path, dirinfo.Name);
                                }
                            }
                            z.Save(copyStream.GetOutputStream());
                            copyStream.Complete();
                        }
                        catch (Exception e)
                        {
                            MelvimexCore.Get<ILogger>().LogException(e);
                        }
                    }
                });
                return copyStream.GetInputStream();
            }
            var s = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Size = s.Length;
            return s;
        }

        /// <summary>
        /// Saves the archive into a CountingStream to learn its byte count without keeping it. The
        /// same Zip64 and folder layout as CreateStream is used so that Size matches the bytes
        /// later streamed. The loader returns null when the file was deleted or zipping failed. A
        /// null Path then makes IsFile false in StartUploading, which ends in NoFile.
        /// </summary>
        private Task<string> CreateZipLoader(IEnumerable<string> paths)
        {
            return _melvimexTaskScheduler.StartTask(() =>
            {
                try
                {
                    var size = 0L;
                    using (var countingStream = new CountingStream())
                    {
                        using (var z = new ZipFile())
                        {
                            var progressTimer = new Stopwatch();
                            progressTimer.Start();
                            z.UseZip64WhenSaving = Zip64Option.Always;
                            foreach (var path in paths)
                            {
                                // With exactly one folder its contents are placed at the archive
                                // root; otherwise each folder becomes a named top-level directory.
                                if (paths.Count() == 1)
                                {
                                    z.AddDirectory(path);
                                }
                                else
                                {
                                    var dirinfo = new DirectoryInfo(path);
                                    z.AddDirectory(path, dirinfo.Name);
                                }
                            }

                            // At most every 200 ms before an entry is saved, this shows
                            // CreatingZip and the entry fraction. Example: 3 of 10 entries saved
                            // gives (3+1)/10 = 0.4. Setting _deleted cancels the save from within
                            // the callback.
                            z.SaveProgress += (o, args) =>
                            {
                                if (args.EventType == ZipProgressEventType.Saving_BeforeSaveEntry &&
                                    progressTimer.ElapsedMilliseconds > 200)
                                {
                                    Status = EFileStatus.CreatingZip;

                                    UploadProgress = (args.EntriesSaved + 1) / (double)args.EntriesTotal;
                                    progressTimer.Restart();
                                }
                                else if (args.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
                                {
                                    Size += args.BytesTransferred;
                                }

                                if (_deleted)
                                {
                                    args.Cancel = true;
                                }
                            };
                            z.Save(countingStream);
                            size = countingStream.Counter;
                        }
                    }

                    // The Identifier is rebuilt with the measured size, because StartUploading
                    // reloads Size from Identifier.Size before uploading.
                    if (!_deleted)
                    {
                        Size = size;
                        Identifier = new MelvimexFileIdentifier(Identifier.Name, Size, Identifier.ID);
                        return string.Join("|", paths);
                    }
                    return null;
                }
                catch (Exception e)
                {
                    _melvimexLogReporter.LogException(e);
                }
                return null;
            });
        }

        /// <summary>
        /// Returns true on success, null when the server throttles (429) or a multipart upload ends
        /// without confirmation, and false on any other failure. TryUploadStream treats null
        /// differently from false when counting attempts. When multipart is off, not found (404) or
        /// unusable, the method falls through to one POST of the whole stream.
        /// </summary>
        private async Task<bool?> DoUploadBinary(ProgressStream progressStream, CancellationToken cancelToken)
        {
            if (SystemConfigurationFacade.CurrentValue.EnableMultipartUpload)
            {
                var multipartInit = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                    apiClient.FilesOut.FileByUuid.Multipart.Put(OnServerID, cancelToken, HttpCompletionOption.ResponseContentRead), Message.Account);
                if (multipartInit.HasOKContent())
                {
                    var concurrency = SystemConfigurationFacade.CurrentValue.MultipartUploadConcurrency;
                    // A configured concurrency of 0 or less is raised to 1, so at least one part
                    // worker runs.
                    concurrency = concurrency >= 1 ? concurrency : 1;
                    using (var splitter =
                           new BufferedStreamSplitter(progressStream, (int)multipartInit.ContentOK.PartSize, concurrency))
                    {
                        // When the splitter cannot be used, the using block ends and the code
                        // below sends the whole stream in a single POST instead.
                        if (splitter.CanBeUsed)
                        {
                            var tasks = new List<Task>();
                            // Switches the parent stream to summing sub-stream progress, because
                            // the parts report their bytes through their own ProgressStreams.
                            progressStream.UseSubStreams();
                            // One worker is started per available slot, 200 ms apart. Each worker
                            // keeps pulling parts from the shared splitter until none are left, so
                            // the number of workers does not need to match the number of parts.
                            for (var i = 0; i < splitter.AvailableParts; i++)
                            {
                                tasks.Add(_melvimexTaskScheduler.StartTask(() =>
                                {
                                    UploadPart(splitter, progressStream, cancelToken).Wait();
                                }));
                                await Task.Delay(TimeSpan.FromSeconds(0.2));
                            }

                            await Task.WhenAll(tasks);

                            // The finishing POST is sent only if no worker was cancelled. Both 200
                            // and 202 count as success. Any other outcome returns null.
                            if (!cancelToken.IsCancellationRequested)
                            {
                                var multipartFinish = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                                    apiClient.FilesOut.FileByUuid.Multipart.Post(OnServerID, cancelToken,
                                        HttpCompletionOption.ResponseContentRead), Message.Account);
                                if (multipartFinish.IsOK || multipartFinish.StatusCode == HttpStatusCode.Accepted)
                                {
                                    _melvimexLogReporter.LogMessage(
                                        $"Successful multipart upload for file with Identifier.ID '{Identifier?.ID}' with OnServerID {OnServerID}", ELogLevel.Info);

                                    return true;
                                }
                            }

                            return null;
                        }
                    }
                }
                else if (multipartInit.StatusCode == (HttpStatusCode)429)
                {
                    return null;
                }
                else if (multipartInit.StatusCode == HttpStatusCode.NotFound)
                {
                    _melvimexLogReporter.LogMessage($"Cannot use Multipart upload, try normal upload for file with OnServerID '{OnServerID}'", ELogLevel.Warning);
                }
                else
                {
                    _melvimexLogReporter.LogMessage($"StatusCode {multipartInit.StatusCode} returned for file with OnServerID '{OnServerID}'", ELogLevel.Info);
                    return false;
                }
            }

            var fileUploadStatus = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                apiClient.FilesOut.FileByUuid.Content.Post(OnServerID,
                    new ContentPostRequestParameter
                    {
                        DataStream = progressStream,
                        ContentLength = Size
                    }, cancelToken), Message.Account);

            // Maps OK to true, 429 to null, and everything else to false.
            return fileUploadStatus.IsOK ? true : fileUploadStatus.StatusCode == (HttpStatusCode)429 ? null : (bool?)false;
        }

        /// <summary>
        /// A zip Path is a '|'-joined list of folders, not a file, so for zips only a non-empty
        /// Path is required.
        /// </summary>
        private bool IsFile()
        {
            return !string.IsNullOrWhiteSpace(Path) && (_isZip || File.Exists(Path));
        }

        /// <summary>
        /// MessageSent resets the file without restarting it and removes the server copy, which
        /// RemoveFromServer skips while the message is still sending. It also clears _accountID, so
        /// the next account event counts as an account change. UploadFile forces a reset and a
        /// fresh upload.
        /// </summary>
        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.MessageSent)
            {
                ResetFile(false, true, false);
                _accountID = null;
            }
            else if (e.ChangedProperty == EPropertyChanged.Account)
            {
                UpdateAccount();
            }
            else if (e.ChangedProperty == EPropertyChanged.UploadFile)
            {
                ResetFile(false, false, true);
            }
        }

        /// <summary>
        /// Runs only when there is an account and a server ID and the message is not being sent.
        /// OnServerID is cleared before the request, so a following attempt creates a new slot
        /// instead of reusing the one being deleted. Taking _uploadLock makes issuing the delete
        /// wait for a DoUpload that holds the lock.
        /// </summary>
        private void RemoveFromServer()
        {
            if (Message?.Account != null && !string.IsNullOrWhiteSpace(OnServerID) && !Message.IsSending && !Message.IsBeeingSent)
            {
                _uploadRetryCounter = 0;
                var id = OnServerID;
                OnServerID = null;
                CancelCurrentUploading();
                RunAndForget(async () =>
                {
                    lock (_uploadLock) // only one upload at a time
                    {
                        MelvimexCore.Get<IApiService>().Request(apiClient =>
                                apiClient.FilesOut.FileByUuid.Delete(id), Message.Account)
                            .Forget();
                    }
                });
            }
        }

        /// <summary>
        /// keepIfCompleted keeps Status, progress and the server slot; UpdateAccount uses it for a
        /// Local file on an unchanged account. After a normal reset Status is Local, so the start
        /// condition holds whenever the file is secured.
        /// </summary>
        private void ResetFile(bool keepIfCompleted = false, bool removeFromServer = false,
            bool startUploading = true)
        {
            CancelCurrentUploading();

            if (!keepIfCompleted)
            {
                Status = EFileStatus.Local;
                UploadProgress = 0;
                if (removeFromServer)
                {
                    RemoveFromServer();
                    OnServerID = null;
                }
            }

            if (startUploading && _secured && Status != EFileStatus.OnServer)
            {
                StartUploading();
            }
        }

        /// <summary>
        /// Reloads Size from Identifier.Size, so that value has to reflect any zip measurement.
        /// Only an account that reports IsLoggedIn false stops the upload; a null account passes
        /// this check. A known Path goes straight to CheckAndUpload. Otherwise the method waits for
        /// the loader, which is used once and then cleared in finally, so a later call with no Path
        /// ends in NoFile.
        /// </summary>
        private void StartUploading()
        {
            Size = Identifier.Size;

            if (Status == EFileStatus.OnServer)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"File with Identifier.Name '{Identifier?.Name}' is already on the server", ELogLevel.Info);
                return;
            }

            if (Message.Account?.IsLoggedIn == false)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"Account is not connected. Aborting upload of file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Info);
                return;
            }

            CancelCurrentUploading();
            if (!Secured)
            {
                Status = EFileStatus.NoFile;
                MelvimexCore.Get<ILogger>().LogMessage($"File is not secured. Aborting upload of file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Info);
                return;
            }


            if (Path != null)
            {
                CheckAndUpload();
            }
            else
            {
                if (_fileLoader == null)
                {
                    Status = EFileStatus.NoFile;
                    MelvimexCore.Get<ILogger>().LogMessage($"File with MelvimexIdentifier.Name '{Identifier?.Name}' has no path and no file loader. FileLoader: '{_fileLoader}'. ", ELogLevel.Info);
                    return;
                }
                _fileLoader?.ContinueWith(task =>
                {
                    try
                    {
                        Path = task.GetAwaiter().GetResult();
                        if (!IsFile())
                        {
                            // An unreadable file attached via Melvimex is NotAccessible. Anything
                            // else is NoFile.
                            Status = IsAttachedViaMelvimex ? EFileStatus.NotAccessible : EFileStatus.NoFile;
                        }
                        else
                        {
                            if (!_isZip)
                            {
                                // For a zip, CreateZipLoader has already set Size to the archive
                                // length, so it is not overwritten with a directory length here.
                                Size = new FileInfo(Path).Length;
                            }
                            CheckAndUpload();
                        }
                    }
                    catch (Exception e)
                    {
                        _melvimexLogReporter.LogException(e);
                    }
                    finally
                    {
                        _fileLoader = null;
                    }
                });
            }
        }

        /// <summary>
        /// An empty file is treated as done: it is marked OnServer and its violations are refreshed
        /// to show the empty-file warning. Otherwise DoUpload is queued after cancelling any upload
        /// still pending on the same task.
        /// </summary>
        private void CheckAndUpload()
        {
            CancelCurrentUploading();

            if (Size == 0)
            {
                Status = EFileStatus.OnServer;
                SetViolations(ViolationActions);
            }
            else
            {
                Status = EFileStatus.Local;
                _uploadTask.StartNew(DoUpload);
            }
        }

        /// <summary>
        /// Creates a server slot only when none is known. For highly confidential messages no
        /// request is made and the method returns true, while DoUpload refuses such messages before
        /// this point. The MIME type comes from the file name extension when none was given. The
        /// request is bounded by CreateFileSlotApiTimeout, and running into it counts as failure.
        /// </summary>
        private async Task<bool> TryCreateFileSlot(CancellationToken cancelToken)
        {
            if (string.IsNullOrWhiteSpace(OnServerID) && !Message.IsHighlyConfidentialMessage)
            {
                var fileType = string.IsNullOrWhiteSpace(FileType) ? MimeTypeMap.GetMimeType(System.IO.Path.GetExtension(Identifier.Name).ToLower()) : FileType;
                var createSlot = MelvimexCore.Get<IApiService>().Request(apiClient =>
                    apiClient.FilesOut.Post(new PostRequestParameter
                    {
                        FileType = fileType,
                        Name = Identifier.Name,
                        Size = Size,
                        Inline = IsInline
                    }, cancelToken), Message.Account);

                var fileslotStatus = await createSlot.WithTimeout(Common.Resources.CreateFileSlotApiTimeout);
                if (createSlot.IsCanceled)
                {
                    _melvimexLogReporter.LogMessage(
                        $"API.FilesOut.Post failed to respond in {Common.Resources.CreateFileSlotApiTimeout.TotalSeconds} seconds", ELogLevel.Info);
                    return false;
                }

                if (fileslotStatus.HasOKContent())
                {
                    OnServerID = fileslotStatus.ContentOK.Id;
                    _melvimexLogReporter.LogMessage($"File slot created: {OnServerID}", ELogLevel.Info);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the server already holds a non-empty, downloadable file, so
        /// DoUpload can stop without sending. A non-empty but not downloadable slot is deleted and
        /// its ID cleared, so a new slot gets created. An empty slot keeps its ID and is reused,
        /// and a failed lookup just forgets the ID.
        /// </summary>
        private async Task<bool> TryOpenFileSlot(CancellationToken cancelToken)
        {
            if (!string.IsNullOrWhiteSpace(OnServerID) && !Message.IsHighlyConfidentialMessage)
            {
                // check if the file was already uploaded
                var getUploadStatus = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                        apiClient.FilesOut.FileByUuid.Get(OnServerID, cancelToken),
                    Message.Account);

                if (getUploadStatus.HasOKContent())
                {
                    if (!getUploadStatus.ContentOK.Empty && getUploadStatus.ContentOK.Downloadable)
                    {
                        UploadProgress = 1;
                        Status = EFileStatus.OnServer;
                        return true;
                    }

                    if (!getUploadStatus.ContentOK.Empty)
                    {
                        RemoveFromServer();
                    }
                }
                else
                {
                    OnServerID = null;
                }
            }

            return false;
        }

        /// <summary>
        /// The byte callback does nothing until 200 ms have passed since the last update. It uses
        /// TryEnter so that concurrent part streams skip an update instead of blocking. Speed is
        /// measured over windows of at least 0.4 s and smoothed. Example: an old speed of 1000 B/s
        /// and a new window of 2000 B/s give 0.96666·1000 + 0.03334·2000 ≈ 1033 B/s.
        /// </summary>
        private async Task<bool> TryUploadStream(CancellationToken cancelToken, Stream stream)
        {
            if (cancelToken.IsCancellationRequested)
            {
                return false;
            }

            var progressTimer = new Stopwatch();
            progressTimer.Start();
            var lastPosition = 0L;
            var updateTime = 0.0;
            var progressStream = new ProgressStream(stream, Size);
            progressStream.BytesRead += (s, args) =>
            {
                if (progressTimer.ElapsedMilliseconds > 200 && args.StreamLength > 0)
                {
                    var lockTaken = false;
                    try
                    {
                        lockTaken = Monitor.TryEnter(_progressLock);
                        if (lockTaken)
                        {
                            updateTime += progressTimer.Elapsed.TotalSeconds;
                            if (updateTime > 0.4)
                            {
                                var speed = (args.StreamPosition - lastPosition) / updateTime;
                                UpLoadSpeed = UpLoadSpeed == 0 ? speed : (.96666 * UpLoadSpeed) + (.03334 * speed);

                                lastPosition = args.StreamPosition;
                                updateTime = 0.0;
                            }
                            UploadProgress = (double)args.StreamPosition / args.StreamLength;
                            progressTimer.Restart();
                        }
                    }
                    finally
                    {
                        if (lockTaken) { Monitor.Exit(_progressLock); }
                    }
                }
            };
            // Set to 0 so the first measured window is taken as the speed directly, without
            // smoothing against an old value.
            UpLoadSpeed = 0;
            var uploadTask = DoUploadBinary(progressStream, cancelToken);
            // While this status holds, RestartUploading refuses to act on the file.
            Status = EFileStatus.Uploading;
            try
            {
                var upload = await uploadTask;
                if (upload == true)
                {
                    UploadProgress = 1;
                    return true;
                }

                // A throttled or unconfirmed result resets the attempt counter, so these cases
                // never reach DoUpload's limit of 20 attempts.
                if (!upload.HasValue)
                {
                    _uploadRetryCounter = 0;
                    UploadProgress = 0;
                }
                else
                {
                    UploadProgress = 0;
                }
            }
            catch (TaskCanceledException)
            {
                RemoveFromServer();
                throw;
            }

            return false;
        }

        /// <summary>
        /// Accounts are compared by canonical address, ignoring case. No account or a different
        /// account triggers a full reset and upload. The same account only restarts a file that is
        /// still Local, keeping its state.
        /// </summary>
        private void UpdateAccount()
        {
            if (Message.Account == null)
            {
                _accountID = null;
                ResetFile(false, false, true);
            }
            else if (
                !string.Equals(_accountID, Message.Account?.EmailAddress.Canonical,
                    StringComparison.OrdinalIgnoreCase))
            {
                _accountID = Message.Account.EmailAddress.Canonical;
                ResetFile(false, false, true);
            }
            else if (Status == EFileStatus.Local)
            {
                ResetFile(true, false, true);
            }
        }

        /// <summary>
        /// Runs on the upload queue task and blocks on the async helpers while holding _uploadLock,
        /// so each file runs one attempt at a time and server deletes queue behind it. The order
        /// matters: checks first, then an existing slot, then the stream, then a new slot, then the
        /// bytes.
        /// </summary>
        private void DoUpload(CancellationToken cancelToken)
        {
            if (Message.IsHighlyConfidentialMessage)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"File upload canceled for file with Identifier.Name '{Identifier?.Name}' because the message is highly confidential. ", ELogLevel.Info);
                return;
            }
            if (SynchronizationContext.Current == null)
                MelvimexCore.Get<ILogger>().LogMessage("SynchronizationContext.Current is null. Expected this to be sync context free!!!", ELogLevel.Info);

            lock (_uploadLock)
            {
                try
                {
                    MelvimexCore.Get<ILogger>().LogMessage($"File upload starting for file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Info);
                    _uploadRetryCounter++;
                    if (cancelToken.IsCancellationRequested)
                    {
                        // This throws, so a cancelled attempt goes to the outer catch. That catch
                        // leaves Status unchanged because the token is cancelled.
                        cancelToken.ThrowIfCancellationRequested();
                        MelvimexCore.Get<ILogger>().LogMessage($"Upload cancellation requested for file with Identifier.Name '{Identifier?.Name}'. Aborting..", ELogLevel.Info);
                        return;
                    }

                    // A deleted or unsecured file is set back to Local without uploading. CanRetry
                    // is then false, so no retry is scheduled.
                    if (_deleted || !Secured)
                    {
                        Status = EFileStatus.Local;
                        return;
                    }

                    // TryOpenFileSlot has already set OnServer and full progress when it returns
                    // true.
                    if (TryOpenFileSlot(cancelToken).GetAwaiter().GetResult())
                    {
                        return;
                    }

                    if (!IsFile())
                    {
                        Status = EFileStatus.NoFile;
                        MelvimexCore.Get<ILogger>().LogMessage($"File with MelvimexIdentifier.Name '{Identifier?.Name}' not found in path or path empty", ELogLevel.Info);
                        return;
                    }

                    Stream stream = null;
                    try
                    {
                        try
                        {
                            // A failure to open sets NotAccessible. That status is not
                            // UploadFailedCanRetry, so the finally block schedules no automatic
                            // retry.
                            stream = CreateStream();
                        }
                        catch (Exception ex)
                        {
                            Status = EFileStatus.NotAccessible;
                            _melvimexLogReporter.LogError(
                                $"File with Identifier.Name '{Identifier?.Name}' not accessible (Either being written or processed by another thread or does not exist)",
                                ex);
                            return;
                        }

                        // From the 21st attempt on, this deletes the old slot and clears
                        // OnServerID. The attempt still continues, and TryCreateFileSlot below
                        // asks for a fresh slot.
                        if (_uploadRetryCounter > 20)
                        {
                            ResetFile(removeFromServer: true, startUploading: false);
                            Status = EFileStatus.UploadFailedCanRetry;
                        }

                        if (!TryCreateFileSlot(cancelToken).GetAwaiter().GetResult())
                        {
                            Status = EFileStatus.UploadFailedCanRetry;
                            MelvimexCore.Get<ILogger>().LogMessage($"TryCreateFileSlot failed for file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Info);
                            return;
                        }

                        if (TryUploadStream(cancelToken, stream).GetAwaiter().GetResult())
                        {
                            Status = EFileStatus.OnServer;
                            MelvimexCore.Get<ILogger>().LogMessage($"File upload finished for file with Identifier.Name '{Identifier?.Name}'. Secured is {Secured}. IsUploaded is {IsUploaded}. ", ELogLevel.Info);
                        }
                        else
                        {
                            Status = EFileStatus.UploadFailedCanRetry;
                            MelvimexCore.Get<ILogger>().LogMessage($"File upload failed (UploadFailedCanRetry) file with Identifier.Name '{Identifier?.Name}'. Secured is {Secured}. IsUploaded is {IsUploaded}. ", ELogLevel.Info);
                        }
                    }
                    catch (TaskCanceledException canceledException)
                    {
                        // Cancellation is only logged and Status is left as it was.
                        _melvimexLogReporter.LogException(canceledException);
                    }
                    catch (Exception e)
                    {
                        // Other failures become retryable unless the attempt was cancelled, in
                        // which case Status is left for whoever cancelled it.
                        if (!cancelToken.IsCancellationRequested)
                        {
                            Status = EFileStatus.UploadFailedCanRetry;
                        }
                        _melvimexLogReporter.LogException(e, ELogLevel.Warning);
                    }
                    finally
                    {
                        // Closes the file handle, or for a zip the reading side of the CopyStream,
                        // on every path after the stream was opened.
                        stream?.Close();
                    }
                }
                catch (Exception ex)
                {
                    if (!cancelToken.IsCancellationRequested)
                    {
                        Status = EFileStatus.UploadFailedCanRetry;
                    }
                    _melvimexLogReporter.LogException(ex);
                    MelvimexCore.Get<ILogger>().LogMessage($"File upload canceled for file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Info);
                }
                finally
                {
                    // Runs after every attempt, including early returns. While CanRetry holds, the
                    // next attempt starts after 2 s. Files attached via Melvimex go straight to
                    // CheckAndUpload, because their Path is already set. Others go through
                    // StartUploading, which first reloads Size from Identifier and rechecks the
                    // account.
                    if (CanRetry)
                    {
                        MelvimexCore.Get<ILogger>().LogMessage($"File upload retry #{_uploadRetryCounter} for file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Info);
                        if (IsAttachedViaMelvimex)
                        {
                            TimerUtils.DelayedStart(TimeSpan.FromSeconds(2), CheckAndUpload,
                                MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
                        }
                        else
                        {
                            TimerUtils.DelayedStart(TimeSpan.FromSeconds(2), StartUploading,
                                MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
                        }
                    }
                    else if (Status == EFileStatus.UploadFailedCanRetry && _uploadFileRetryCounter > 10)
                    {
                        MelvimexCore.Get<ILogger>().LogMessage($"File upload failed (UploadFailedCannotRetry), maximum retry attempts reached for file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Info);
                        Status = EFileStatus.UploadFailedCannotRetry;
                    }
                }
            }
        }

        /// <summary>
        /// A worker pulls parts from the shared splitter until it returns null or the token is
        /// cancelled. Each part is retried every 0.5 s until it succeeds or the upload is
        /// cancelled, with no upper limit. Part numbers sent to the server are 1-based, so PartId 0
        /// is uploaded as part 1.
        /// </summary>
        private async Task UploadPart(BufferedStreamSplitter splitter, ProgressStream parentStream, CancellationToken cancelToken)
        {
            while (!cancelToken.IsCancellationRequested)
            {
                using (var next = await splitter.Next())
                {
                    if (next == null)
                    {
                        break;
                    }

                    var success = false;
                    var retryCount = 0;
                    while (!success && !cancelToken.IsCancellationRequested)
                    {
                        ProgressStream stream = null;
                        try
                        {
                            // Each attempt wraps the part data in a fresh ProgressStream and
                            // registers it with the parent, so overall progress includes bytes
                            // from parts being sent at the same time.
                            using (var inStream = next.Data)
                            using (stream = new ProgressStream(inStream, next.Size))
                            {
                                parentStream.AddSubProgress(stream);

                                var partUploadStatus = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                                        apiClient.FilesOut.FileByUuid.Multipart.PartById.Put(OnServerID, next.PartId + 1,
                                            new PutRequestParameter
                                            {
                                                DataStream = stream,
                                                ContentLength = next.Size
                                            }, cancelToken),
                                    Message.Account);

                                if (partUploadStatus.IsOK)
                                {
                                    success = true;
                                }
                                else
                                {
                                    _melvimexLogReporter.LogMessage(
                                        $"Part of multipart upload failed with unexpected response: '{partUploadStatus.StatusCode}'", ELogLevel.Warning);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            if (!cancelToken.IsCancellationRequested)
                            {
                                _melvimexLogReporter.LogMessage(
                                    $"Part of multipart upload failed for file with Identifier.Name '{Identifier?.Name}' with exception: {e}", ELogLevel.Warning);
                            }
                        }

                        // Called after every attempt; the success flag is passed along so the
                        // parent stream can tell completed parts from failed ones.
                        parentStream.RemoveSubProgress(stream, success);

                        if (!success && !cancelToken.IsCancellationRequested)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(0.5));
                            retryCount++;
                            _melvimexLogReporter.LogMessage(
                                $"Retrying part: {next.PartId + 1} of file with Identifier.Name '{Identifier?.Name}' and OnServerID {OnServerID} again for the: {retryCount} time", ELogLevel.Warning);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Follows the WPF WeakEventManager pattern. One manager exists per type, found through
        /// GetCurrentManager and created on first use. StartListening and StopListening attach to
        /// and detach from a file's OnUploadProgressChanged as sources gain or lose listeners, and
        /// DeliverEvent forwards each event to the weakly held handlers.
        /// </summary>
        private class UploadProgressWeakEventManager : WeakEventManager
        {

            private static UploadProgressWeakEventManager CurrentManager
            {
                get
                {
                    var managerType = typeof(UploadProgressWeakEventManager);
                    var manager = (UploadProgressWeakEventManager)GetCurrentManager(managerType);
                    if (manager == null)
                    {
                        manager = new UploadProgressWeakEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }
            private UploadProgressWeakEventManager() { }

            public static void AddHandler(IMelvimexBase source, EventHandler<UploadProgressEventArgs> handler)
            {
                // Null source or handler is rejected with ArgumentNullException before the manager
                // is touched.
                if (source == null)
                    throw new ArgumentNullException("source");

                if (handler == null)
                    throw new ArgumentNullException("handler");

                CurrentManager.ProtectedAddHandler(source, handler);
            }
            public static void RemoveHandler(IMelvimexBase source, EventHandler<UploadProgressEventArgs> handler)
            {
                if (source == null)
                    throw new ArgumentNullException("source");

                if (handler == null)
                    throw new ArgumentNullException("handler");

                CurrentManager.ProtectedRemoveHandler(source, handler);
            }

            /// <summary>
            /// A typed listener list lets the generic EventHandler&lt;UploadProgressEventArgs&gt;
            /// handlers be stored and invoked.
            /// </summary>
            protected override ListenerList NewListenerList() { return new ListenerList<UploadProgressEventArgs>(); }

            protected override void StartListening(object source)
            {
                // The cast relies on only IMelvimexFile sources reaching this manager, which
                // AddHandler's callers here ensure by passing this file.
                var typedSource = (IMelvimexFile)source;
                typedSource.OnUploadProgressChanged += OnPropertyChanged;
            }
            protected override void StopListening(object source)
            {
                var typedSource = (IMelvimexFile)source;
                typedSource.OnUploadProgressChanged -= OnPropertyChanged;
            }

            private void OnPropertyChanged(object sender, UploadProgressEventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        /// <summary>
        /// Shared by the public factories and sets only inline and MIME type. A missing MIME type
        /// is later derived from the file name in TryCreateFileSlot.
        /// </summary>
        private static MelvimexFile CreateFile(IMelvimexMessageOutlookEmail message,
                            bool isInline = false, string mimeType = null)
        {
            return new MelvimexFile(message)
            {
                IsInline = isInline,
                FileType = mimeType
            };
        }

        /// <summary>
        /// Guards speed and progress updates coming from concurrent part streams in
        /// TryUploadStream.
        /// </summary>
        private readonly object _progressLock = new object();

        /// <summary>
        /// Serialises DoUpload attempts with the server delete issued by RemoveFromServer.
        /// </summary>
        private readonly object _uploadLock;
        private readonly CancelableTask _uploadTask;

        /// <summary>
        /// Canonical address of the account the current upload belongs to. A mismatch in
        /// UpdateAccount causes a full reset.
        /// </summary>
        private string _accountID;
        /// <summary>
        /// Volatile because the zip save callback and the upload task read it while Delete sets it
        /// on another thread.
        /// </summary>
        private volatile bool _deleted;
        /// <summary>
        /// Cleared after its single use in StartUploading.
        /// </summary>
        private Task<string> _fileLoader;
        private bool _isZip;
        private bool _secured;
        private volatile EFileStatus _status;
        /// <summary>
        /// Counts RestartUploading calls and limits CanRetry to at most 10.
        /// </summary>
        private int _uploadFileRetryCounter;
        private double _uploadProgress;
        /// <summary>
        /// Counts DoUpload attempts. It is reset by RemoveFromServer and by throttled uploads, and
        /// above 20 it forces a fresh server slot.
        /// </summary>
        private int _uploadRetryCounter;
    }
}
