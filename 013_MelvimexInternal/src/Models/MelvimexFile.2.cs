/*
 * Models one attachment of an Outlook message that may be uploaded to the Melvimex server before
 * sending. The content can be an existing local file, a path produced by an async loader, or a set
 * of folders zipped while streaming. The factories call UpdateProperties, which subscribes to the
 * message's PropertyChanged and calls UpdateAccount, so account, monitoring and upload-request
 * changes all lead into ResetFile and StartUploading. StartUploading resolves a path, waiting on
 * the loader if needed, and CheckAndUpload queues DoUpload on the cancelable upload task; DoUpload
 * reuses or creates a server file slot and streams the content whole or in parallel parts. Status
 * and UploadProgress raise notifications as a run advances, and DoUpload's finally schedules
 * another attempt 2 seconds later while CanRetry holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Ionic.Zip;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Communication;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Messages;
using Melvimex.Preferences;
using MimeTypeMap = Melvimex.OfficePlugin.MimeTypes;

namespace Melvimex.Internal.Models;

public sealed partial class MelvimexFile : MelvimexViolationBase, IMelvimexFile, IWeakEventHandlerSource<UploadProgressEventArgs>
{
    /// <summary>
    /// HTTP 429 (Too Many Requests); when the multipart session or content call returns it,
    /// DoUploadBinary returns null instead of false, and TryUploadStream then resets the attempt
    /// counter.
    /// </summary>
    private const HttpStatusCode TooManyRequests = (HttpStatusCode)429;

    /// <summary>
    /// Held for the whole of each DoUpload run so two runs for the same file do not overlap;
    /// RemoveFromServer takes it too before sending the delete request.
    /// </summary>
    private readonly object _uploadLock;
    /// <summary>
    /// Guards the speed and progress bookkeeping in TryUploadStream's BytesRead handler; the
    /// handler uses TryEnter and skips an update rather than blocking the reading thread.
    /// </summary>
    private readonly object _progressLock = new object();
    /// <summary>
    /// Runs DoUpload with a cancellation token; every reset, delete and new start calls
    /// CancelCurrentUploading on it before queueing new work.
    /// </summary>
    private readonly CancelableTask _uploadTask;

    /// <summary>
    /// Canonical address of the account last seen by UpdateAccount; a different address means the
    /// account changed and the upload starts over.
    /// </summary>
    private string _accountID;
    /// <summary>
    /// Set only by Delete; read on the zip background thread and in DoUpload so a deleted file
    /// stops zipping and uploading.
    /// </summary>
    private volatile bool _deleted;
    /// <summary>
    /// Produces the path asynchronously; StartUploading attaches a continuation that stores the
    /// result and clears this field in its finally.
    /// </summary>
    private Task<string> _fileLoader;
    /// <summary>
    /// True for folder archives: _path then holds '|'-joined folder paths, and CreateStream builds
    /// the archive while the upload reads it.
    /// </summary>
    private bool _isZip;
    private string _path;
    /// <summary>
    /// Raw flag; the public Secured also requires monitoring to be on for the message.
    /// </summary>
    private bool _secured;
    private volatile EFileStatus _status;
    /// <summary>
    /// Counts RestartUploading calls; once above 10, CanRetry is false and RestartUploading returns
    /// without restarting.
    /// </summary>
    private int _uploadFileRetryCounter;
    private double _uploadProgress;
    /// <summary>
    /// Counts DoUpload attempts; reset to 0 on a throttled upload and by RemoveFromServer, and
    /// above 20 DoUpload drops the server slot.
    /// </summary>
    private int _uploadRetryCounter;

    /// <summary>
    /// Private; instances come only from the static factories, which then call UpdateProperties to
    /// set identity and hook message events.
    /// </summary>
    private MelvimexFile(IMelvimexMessageOutlookEmail message)
        : base(message)
    {
        _uploadRetryCounter = 0;
        _uploadFileRetryCounter = 0;
        _deleted = false;
        Removable = true;
        _uploadTask = new CancelableTask("UploadQueue");
        _uploadLock = new object();
        OnUploadProgressChangedWeak = new WeakEventHandler<UploadProgressEventArgs>(this);
    }

    /// <summary>
    /// Sending without protection is allowed only when the message is not sent through Melvimex and
    /// the file did not come from Melvimex.
    /// </summary>
    public bool AllowUnsecured => !Message.SendWithMelvimex && !IsAttachedViaMelvimex;

    /// <summary>
    /// True only while the last run ended in UploadFailedCanRetry and RestartUploading has run at
    /// most 10 times; DoUpload's finally checks it to schedule another attempt.
    /// </summary>
    public bool CanRetry
    {
        get
        {
            if (Status == EFileStatus.UploadFailedCanRetry && _uploadFileRetryCounter <= 10)
            {
                return true;
            }

            return false;
        }
    }

    public IMelvimexFileIdentifier Identifier { get; private set; }
    public bool IsAttachedViaMelvimex { get; private set; }
    public bool IsEmbedded { get; set; }
    public bool IsInline { get; set; }
    public bool IsSaved { get; set; }
    public string OnServerID { get; set; }
    public WeakEventHandler<UploadProgressEventArgs> OnUploadProgressChangedWeak { get; set; }

    public event EventHandler<UploadProgressEventArgs> OnUploadProgressChanged;

    public bool Removable { get; set; }

    /// <summary>
    /// Turning monitoring off on the message makes every file report unsecured, which makes
    /// StartUploading and DoUpload stop early.
    /// </summary>
    public bool Secured => _secured && Message.MonitoringEnabled;

    public long Size { get; set; }
    /// <summary>
    /// Bytes to mebibytes, e.g. 5,242,880 bytes / 1024² = 5.0.
    /// </summary>
    public double SizeInMb => Size / Math.Pow(1024, 2);

    /// <summary>
    /// The setter logs and raises FileStatus only on an actual change, so assigning the same status
    /// again is silent.
    /// </summary>
    public EFileStatus Status
    {
        get
        {
            return _status;
        }

        private set
        {
            if (_status != value)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"Changing Status from {_status} to {value} for file with Identifier.Name '{Identifier?.Name}'. Secured is {Secured}. IsUploaded is {IsUploaded}. ", ELogLevel.Info);
                _status = value;
                OnPropertyChanged(EPropertyChanged.FileStatus);
            }
        }
    }

    /// <summary>
    /// A fraction from 0 to 1. The event fires only on a change and only while the message is
    /// active; the weak event manager below subscribes to that event.
    /// </summary>
    public double UploadProgress
    {
        get => _uploadProgress;

        private set
        {
            if (_uploadProgress != value)
            {
                _uploadProgress = value;
                if (OnUploadProgressChanged != null && Message != null && Message.IsActive)
                {
                    OnUploadProgressChanged(this, new UploadProgressEventArgs { Progress = value });
                }
            }
        }
    }
    /// <summary>
    /// Bytes per second, smoothed as a moving average in TryUploadStream.
    /// </summary>
    public double UpLoadSpeed { get; private set; }
    /// <summary>
    /// A file that becomes unsecured reads as not uploaded even while its status is still OnServer.
    /// </summary>
    public bool IsUploaded => Secured && Status == EFileStatus.OnServer;

    public string Path => _path;

    public string FileType { get; private set; }

    /// <summary>
    /// Backed by an existing path; UpdateProperties ends in UpdateAccount, which resets the file
    /// and can start uploading right away when secured.
    /// </summary>
    public static IMelvimexFile CreateWithPath(IMelvimexMessageOutlookEmail message, IMelvimexFileIdentifier identifier, string path, bool secured, bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null)
    {
        var file = CreateFile(message, isInline, mimeType);
        file.UpdateProperties(identifier, secured, isAttachedViaMelvimex, null, path);
        return file;
    }

    /// <summary>
    /// The path comes from the loader task; StartUploading waits for it before checking the file
    /// and uploading.
    /// </summary>
    public static IMelvimexFile CreateWithLoader(IMelvimexMessageOutlookEmail message, IMelvimexFileIdentifier identifier, Task<string> fileLoader,
                                   bool secured, bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null)
    {
        var file = CreateFile(message, isInline, mimeType);
        file.UpdateProperties(identifier, secured, isAttachedViaMelvimex, fileLoader);
        return file;
    }

    /// <summary>
    /// The zip loader first measures the archive of these folders; its result, the '|'-joined
    /// folder list, becomes _path, and isZip makes CreateStream build the archive again during the
    /// upload.
    /// </summary>
    public static IMelvimexFile CreateWithZipFolder(IMelvimexMessageOutlookEmail message, IMelvimexFileIdentifier identifier, IEnumerable<string> zipFolder,
                                     bool secured, bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null)
    {
        var file = CreateFile(message, isInline, mimeType);
        file.UpdateProperties(identifier, secured, isAttachedViaMelvimex, file.CreateZipLoader(zipFolder), isZip: true);
        return file;
    }
    /// <summary>
    /// Explicit interface members route weak subscriptions to the nested manager so listeners are
    /// held weakly.
    /// </summary>
    void IWeakEventHandlerSource<UploadProgressEventArgs>.AddHandler(EventHandler<UploadProgressEventArgs> handler)
    {
        UploadProgressWeakEventManager.AddHandler(this, handler);
    }

    /// <summary>
    /// Base cleanup runs first, then DoDelete removes the owned local copy and, unless saved, the
    /// server slot.
    /// </summary>
    public override async Task Close()
    {
        await base.Close();

        DoDelete();
    }
    /// <summary>
    /// Setting _deleted before DoDelete forces RemoveFromServer even for saved files and makes a
    /// running zip save cancel itself.
    /// </summary>
    public void Delete()
    {
        CancelCurrentUploading();
        _deleted = true;
        DoDelete();
    }
    /// <summary>
    /// Cancels the upload and clears the secured flag while keeping the local file and the server
    /// slot.
    /// </summary>
    public void MarkForDeletion()
    {
        CancelCurrentUploading();
        _secured = false;
    }

    /// <summary>
    /// Opens the file with the system's default handler; failures are only logged as a warning.
    /// </summary>
    public void OpenFile()
    {
        if (!String.IsNullOrWhiteSpace(_path) && File.Exists(_path))
        {
            try
            {
                Process.Start(_path);
            }
            catch
            {
                _melvimexLogReporter.LogMessage($"Could not open file with Identifier.ID '{Identifier?.ID}'", ELogLevel.Warning);
            }
        }
    }

    /// <summary>
    /// Goes through the message's file list so the list drops this entry; files marked
    /// non-removable stay attached.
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
    /// Counts every call, including calls ignored while an upload is running. Example: the 5th and
    /// 10th calls log a retry notice, and the 11th returns without restarting. A given path
    /// replaces _path before ResetFile restarts the upload.
    /// </summary>
    public void RestartUploading(string filePath = null)
    {
        _uploadFileRetryCounter++;
        if (Status == EFileStatus.Uploading)
        {
            MelvimexCore.Get<ILogger>().LogMessage($"File with Identifier.Name '{Identifier?.Name}' is currently being uploaded. ", ELogLevel.Info);
        }
        else
        {
            if (_uploadFileRetryCounter > 10)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"Upload counter for file with Identifier.Name '{Identifier?.Name}' is {_uploadFileRetryCounter}. It has reached the maximum retries of {10} for uploading.", ELogLevel.Warning);
                return;
            }
            if (_uploadFileRetryCounter % 5 == 0)
            {
                _melvimexLogReporter.LogMessage($"Retrying upload for file with Identifier.Name '{Identifier?.Name}' for the {_uploadFileRetryCounter} time", ELogLevel.Info);
            }
            if (filePath != null)
            {
                _path = filePath;
            }
            ResetFile(startUploading: true);
        }
    }

    /// <summary>
    /// Rebuilds a file stored by FillPreferences; the stored server ID lets TryOpenFileSlot reuse
    /// content that is already uploaded instead of sending it again.
    /// </summary>
    internal static IMelvimexFile CreateFromPreferences(IMelvimexMessageOutlookEmail message, MelvimexFilePreferences preferences)
    {
        MelvimexCore.Get<ILogger>().LogMessage($"Creating file with preferences: {preferences}", ELogLevel.Info);

        var file = new MelvimexFile(message)
        {
            IsInline = preferences.IsInline,
            IsEmbedded = preferences.IsEmbedded,
            Removable = preferences.Removable
        };
        file.UpdateProperties(new MelvimexFileIdentifier(preferences.Identifier.Name, preferences.Identifier.Size, preferences.Identifier.ID),
                              preferences.Secured, preferences.IsAttachedViaMelvimex, path: preferences.Path, onServerId: preferences.OnServerID);
        return file;
    }
    /// <summary>
    /// Secured is stored as the effective value, so a file saved while monitoring was off is
    /// restored as unsecured.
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
        preferences.Path = _path;
        preferences.Removable = Removable;
        preferences.Secured = Secured;
    }

    /// <summary>
    /// Adds a non-blocking internal warning for empty files; CheckAndUpload marks such files
    /// OnServer without uploading and refreshes violations so this warning shows.
    /// </summary>
    protected override IEnumerable<IMelvimexValidationAction> GetViolations()
    {
        var violations = base.GetViolations();

        if (Size == 0)
        {
            violations = violations.Concat(new List<IMelvimexValidationAction>
            {
                new MelvimexValidationAction(Message)
                {
                    Details = $"This file is empty and will not be added to the message",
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

        return violations;
    }
    /// <summary>
    /// Common start for the public factories; a null mime type makes TryCreateFileSlot derive one
    /// from the file name's extension.
    /// </summary>
    private static MelvimexFile CreateFile(IMelvimexMessageOutlookEmail message, bool isInline = false, string mimeType = null)
    {
        return new MelvimexFile(message)
        {
            IsInline = isInline,
            FileType = mimeType
        };
    }

    /// <summary>
    /// Called before each reset, delete and new start so a stale run is cancelled before another is
    /// queued.
    /// </summary>
    private void CancelCurrentUploading()
    {
        _uploadTask.Cancel();
    }

    /// <summary>
    /// The local file is deleted only for files this add-in owns. Files attached through Melvimex
    /// are left on disk.
    /// </summary>
    private void DoDelete()
    {
        // Cancels first so the upload stops reading the file before it is deleted.
        CancelCurrentUploading();

        // _path is cleared in the finally even when the delete throws, so IsFile reports no file
        // afterwards.
        if (!IsAttachedViaMelvimex && !String.IsNullOrWhiteSpace(_path))
        {
            try
            {
                if (File.Exists(_path))
                {
                    File.Delete(_path);
                }
                MelvimexCore.Get<ILogger>().LogMessage($"File with Identifier.ID '{Identifier?.ID}' was removed", ELogLevel.Info);
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Info, Message?.Account);
            }
            finally
            {
                _path = null;
            }
        }
        // Saved files keep their server slot unless Delete set _deleted.
        if (!IsSaved || _deleted)
        {
            RemoveFromServer();
        }

        // Removes the handler added in UpdateProperties so later message changes no longer reset
        // this file.
        Message.PropertyChanged -= Message_PropertyChanged;
    }

    /// <summary>
    /// Each call adds one PropertyChanged subscription, and DoDelete removes one. It ends with
    /// UpdateAccount, which can reset the file and start an upload.
    /// </summary>
    private void UpdateProperties(IMelvimexFileIdentifier identifier, bool secured, bool isAttachedViaMelvimex,
                 Task<string> fileLoader = null, string path = null, string onServerId = null, bool isZip = false)
    {
        Identifier = new MelvimexFileIdentifier(identifier);
        _fileLoader = fileLoader;
        _secured = secured;
        IsAttachedViaMelvimex = isAttachedViaMelvimex;
        _path = path;
        OnServerID = onServerId;
        _isZip = isZip;
        Message.PropertyChanged += Message_PropertyChanged;
        UpdateAccount();
    }

    /// <summary>
    /// For zips it returns the read side of a CopyStream while a background task writes the archive
    /// into the write side, so compression and upload overlap; Size was set earlier by the loader's
    /// measurement. Plain files are opened for reading while letting others keep writing, and Size
    /// takes the current file length.
    /// </summary>
    private Stream CreateStream()
    {
        if (_isZip)
        {
            var stream = new CopyStream(Size);
            _melvimexTaskScheduler.StartTask(() =>
            {
                using (var zip = new ZipFile())
                {
                    try
                    {
                        zip.UseZip64WhenSaving = Zip64Option.AsNecessary;

                        // A single folder is added at the archive root; with several, each goes
                        // under its own folder name so their contents stay apart, e.g. 'C:\a|C:\b'
                        // gives entries under a/ and b/.
                        var paths = _path.Split('|');
                        foreach (var path in paths)
                        {
                            if (paths.Length == 1)
                            {
                                zip.AddDirectory(path);
                            }
                            else
                            {
                                var directory = new DirectoryInfo(path).Name;
                                zip.AddDirectory(path, directory);
                            }
                        }
                        zip.Save(stream.GetOutputStream());
                        // Complete is reached only after a successful save; on an exception only
                        // the log records the failure.
                        stream.Complete();
                    }
                    catch (Exception ex)
                    {
                        MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Info, Message?.Account);
                    }
                }

            });
            return stream.GetInputStream();
        }
        else
        {
            var result = File.Open(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Size = result.Length;
            return result;
        }
    }

    /// <summary>
    /// Saves the archive into a counting stream only to learn its compressed length, reporting
    /// CreatingZip progress on the way; the real archive is built again in CreateStream. The task
    /// returns the folder list as the path, or null when the file was deleted or zipping failed.
    /// </summary>
    private Task<string> CreateZipLoader(IEnumerable<string> paths)
    {
        return _melvimexTaskScheduler.StartTask(() =>
                {
                    try
                    {
                        var length = 0L;
                        using (var countingStream = new Melvimex.Internal.Utils.CountingStream())
                        using (var zip = new ZipFile())
                        {
                            var progressTimer = new Stopwatch();
                            progressTimer.Start();
                            zip.UseZip64WhenSaving = Zip64Option.AsNecessary;

                            foreach (var path in paths)
                            {
                                if (paths.Count() == 1)
                                {
                                    zip.AddDirectory(path);
                                }
                                else
                                {
                                    var directory = new DirectoryInfo(path).Name;
                                    zip.AddDirectory(path, directory);
                                }
                            }
                            // Progress updates happen at most about every 200 ms, before an entry
                            // is written; e.g. with 10 entries and 3 saved, progress becomes 0.4.
                            // Setting Cancel aborts the save once the file is deleted.
                            zip.SaveProgress += (object o, SaveProgressEventArgs args) =>
                            {
                                if (args.EventType == ZipProgressEventType.Saving_BeforeWriteEntry && progressTimer.ElapsedMilliseconds > 200)
                                {
                                    Status = EFileStatus.CreatingZip;
                                    UploadProgress = (args.EntriesSaved + 1) / (double)args.EntriesTotal;
                                    progressTimer.Restart();
                                }
                                else if (args.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
                                {
                                    // Size grows while saving and is replaced below by the counted
                                    // archive length.
                                    Size += args.BytesTransferred;
                                }
                                if (_deleted)
                                {
                                    args.Cancel = true;
                                }
                            };
                            zip.Save(countingStream);
                            length = countingStream.Counter;
                        }
                        if (!_deleted)
                        {
                            Size = length;
                            // The identifier is rebuilt with the measured size, which
                            // StartUploading later copies into Size.
                            Identifier = new MelvimexFileIdentifier(Identifier.Name, Size, Identifier.ID);
                            return String.Join("|", paths);
                        }
                    }
                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex, ELogLevel.Info, Message?.Account);
                    }
                    return null;
                }
        );
    }

    /// <summary>
    /// Returns true on success, null when throttled or when a multipart upload did not finish, and
    /// false for other failures. Multipart opens a session, uploads parts from worker tasks and
    /// then completes the session; a 404 on the session or an unusable splitter falls back to one
    /// content POST.
    /// </summary>
    private async Task<bool?> DoUploadBinary(ProgressStream progressStream, CancellationToken cancelToken)
    {
        var enableMultipart = SystemConfigurationFacade.CurrentValue.EnableMultipartUpload;

        if (enableMultipart)
        {
            var multipart = await MelvimexCore.Get<IApiService>().Request(c => c.FilesOut.FileByUuid.Multipart.Put(OnServerID, cancelToken), Message.Account);

            if (multipart.HasOKContent())
            {
                var concurrentCount = SystemConfigurationFacade.CurrentValue.MultipartUploadConcurrency;
                // Concurrency is clamped to at least 1, e.g. a configured 0 becomes 1.
                concurrentCount = concurrentCount >= 1 ? concurrentCount : 1;

                // Get the part size from the response and the concurrency count from the configuration
                using (var splitter = new BufferedStreamSplitter(progressStream, (int)multipart.ContentOK.PartSize, concurrentCount))
                {
                    if (!splitter.CanBeUsed)
                    {
                        enableMultipart = false;
                    }
                    else
                    {
                        // Upload all parts, use the internal policy for concurrency.
                        var tasks = new List<Task>();

                        // Switches the parent stream to sub-stream progress, which each UploadPart
                        // attempt feeds through AddSubProgress and RemoveSubProgress.
                        progressStream.UseSubStreams();

                        // Each worker keeps pulling parts from the splitter until Next returns
                        // null, so one loop iteration does not map to one fixed part.
                        for (var i = 0; i < splitter.AvailableParts; i++)
                        {
                            // Wait blocks the scheduled worker until its UploadPart loop ends, so
                            // WhenAll below completes only after every worker has stopped.
                            tasks.Add(_melvimexTaskScheduler.StartTask(() => UploadPart(splitter, progressStream, cancelToken).Wait()));

                            // task is created and started before we return.
                            await Task.Delay(TimeSpan.FromSeconds(0.2));
                        }

                        await Task.WhenAll(tasks);

                        // After cancellation the session is left open and null is returned.
                        if (!cancelToken.IsCancellationRequested)
                        {
                            // When done, complete multipart upload for this file.
                            var complete = await MelvimexCore.Get<IApiService>().Request(c => c.FilesOut.FileByUuid.Multipart.Post(OnServerID, cancelToken), Message.Account);
                            // Accepted is treated like OK as a completed upload.
                            if (complete.IsOK || complete.StatusCode == HttpStatusCode.Accepted)
                            {
                                _melvimexLogReporter.LogMessage("Successful multipart upload for file with Identifier.ID '" + Identifier?.ID + "' with OnServerID " + OnServerID, ELogLevel.Info);
                                return true;
                            }

                            return null;
                        }

                        return null;
                    }
                }
            }
            else if (multipart.StatusCode == TooManyRequests)
            {
                return null;
            }
            else if (multipart.StatusCode == HttpStatusCode.NotFound)
            {
                _melvimexLogReporter.LogMessage("Cannot use Multipart upload, try normal upload for file with OnServerID '" + OnServerID + "'", ELogLevel.Error);
                enableMultipart = false;
            }
            else
            {
                _melvimexLogReporter.LogMessage($"StatusCode {multipart.StatusCode} returned for file with OnServerID '{OnServerID}'", ELogLevel.Warning);
                return false;

            }
        }

        if (!enableMultipart)
        {
            // One request sends the whole progress stream with Size as Content-Length; multipart
            // attempts also end here after falling back.
            var response = await MelvimexCore.Get<IApiService>().Request(c => c.FilesOut.FileByUuid.Content.Post(OnServerID,
                        new Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Content.PostRequestParameter
                        {
                            DataStream = progressStream,
                            ContentLength = Size
                        }, cancelToken), Message.Account);
            if (response.IsOK)
            {
                return true;
            }
            if (response.StatusCode == TooManyRequests)
            {
                return null;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Zip paths are '|'-joined folder lists, so file existence is checked only for plain files.
    /// </summary>
    private bool IsFile()
    {
        return !String.IsNullOrWhiteSpace(_path) && (_isZip || File.Exists(_path));
    }

    /// <summary>
    /// A monitoring change drops progress and the server slot without restarting, and forgets the
    /// account so the next account check restarts the upload; account changes go through
    /// UpdateAccount; an UploadFile notice restarts the upload.
    /// </summary>
    private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.ChangedProperty == EPropertyChanged.MonitoringEnabled)
        {
            ResetFile(removeFromServer: true, startUploading: false);
            _accountID = null;
        }
        else if (e.ChangedProperty == EPropertyChanged.Account)
        {
            UpdateAccount();
        }
        else if (e.ChangedProperty == EPropertyChanged.UploadFile)
        {
            ResetFile(startUploading: true);
        }
    }

    /// <summary>
    /// Does nothing once the message is sent or being sent, so content that went out with the mail
    /// stays on the server. OnServerID is cleared before the background delete, so the next upload
    /// creates a new slot; the delete request's result is not awaited.
    /// </summary>
    private void RemoveFromServer()
    {
        if (Message != null && Message.Account != null && !String.IsNullOrWhiteSpace(OnServerID) && !Message.IsSent && !Message.IsSending && !Message.IsBeeingSent)
        {
            _uploadRetryCounter = 0;
            var id = OnServerID;
            OnServerID = null;

            CancelCurrentUploading();

            RunAndForget(async () =>
            {
                lock (_uploadLock)
                {
                    MelvimexCore.Get<IApiService>().Request(c => c.FilesOut.FileByUuid.Delete(id), Message.Account).Forget();
                }
            });
        }
    }

    /// <summary>
    /// keepIfCompleted keeps status, progress and server slot, for the case where the account did
    /// not change. An upload starts only when secured and not already OnServer.
    /// </summary>
    private void ResetFile(bool keepIfCompleted = false, bool removeFromServer = false, bool startUploading = true)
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

    private void StartUploading()
    {
        // Starts from the identifier's size: zip loaders store the measured length there, and
        // plain files replace it from disk before uploading.
        Size = Identifier.Size;

        if (Status == EFileStatus.OnServer)
        {
            MelvimexCore.Get<ILogger>().LogMessage($"File with Identifier.Name '{Identifier?.Name}' is already on the server", ELogLevel.Info);

            return;
        }
        // Only an explicit logged-out account stops here; a null account passes this check.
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
        // A known path uploads now; otherwise the loader must finish first.
        if (_path != null)
        {
            CheckAndUpload();
        }
        else if (_fileLoader == null)
        {
            Status = EFileStatus.NoFile;

            MelvimexCore.Get<ILogger>().LogMessage($"File with MelvimexIdentifier.Name '{Identifier?.Name}' has no path and no file loader. FileLoader: '{_fileLoader}'. ", ELogLevel.Info);

            return;
        }
        else
        {
            // Waits for the loader, such as the zip measurement, then stores its result as the
            // path. A null result leaves the file in CreatingZip, or Local for files from Melvimex.
            _fileLoader?.ContinueWith(task =>
            {
                try
                {
                    _path = task.GetAwaiter().GetResult();
                    if (!IsFile())
                    {
                        Status = IsAttachedViaMelvimex ? EFileStatus.Local : EFileStatus.CreatingZip;
                        return;
                    }
                    if (!_isZip)
                    {
                        // Plain files take their real length from disk; zips keep the measured
                        // archive size.
                        Size = new FileInfo(_path).Length;
                    }

                    CheckAndUpload();
                }
                catch (Exception ex)
                {
                    _melvimexLogReporter.LogException(ex, ELogLevel.Info, Message?.Account);
                }
                finally
                {
                    _fileLoader = null;
                }
            });

        }
    }

    /// <summary>
    /// Empty files never reach the server and count as uploaded; violations are refreshed so the
    /// empty-file warning appears. Other files are queued on the upload task as DoUpload.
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
    /// Creates a server slot only when none exists and the message is not highly confidential;
    /// otherwise it returns true and keeps the current OnServerID. A request reported as cancelled
    /// after the timeout wait, or a response without OK content, returns false.
    /// </summary>
    private async Task<bool> TryCreateFileSlot(CancellationToken cancelToken)
    {

        if (String.IsNullOrWhiteSpace(OnServerID) && !Message.IsHighlyConfidentialMessage)
        {
            // An explicit mime type wins; otherwise it is looked up from the lower-cased
            // extension, e.g. '.PDF' is looked up as '.pdf'.
            var fileType = String.IsNullOrWhiteSpace(FileType) ? MimeTypeMap.GetMimeType(System.IO.Path.GetExtension(Identifier.Name).ToLower()) : FileType;

            var createSlot = MelvimexCore.Get<IApiService>().Request(c => c.FilesOut.Post(new Melvimex.Communication.Api.Resources.FilesOut.PostRequestParameter
            {
                FileType = fileType,
                Name = Identifier.Name,
                Size = Size,
                Inline = IsInline
            }, cancelToken), Message.Account);
            var response = await createSlot.WithTimeout(Common.Resources.CreateFileSlotApiTimeout);


            if (createSlot.IsCanceled)
            {
                _melvimexLogReporter.LogMessage($"API.FilesOut.Post failed to respond in {Common.Resources.CreateFileSlotApiTimeout.TotalSeconds.ToString()} seconds", ELogLevel.Warning);
                return false;
            }

            if (response.HasOKContent())
            {
                OnServerID = response.ContentOK.Id;
                _melvimexLogReporter.LogMessage("File slot created: " + OnServerID, ELogLevel.Info);
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true only when the server already holds non-empty, downloadable content for
    /// OnServerID; the file is then marked done without uploading again. Non-empty content that is
    /// not downloadable is removed, and an error response just drops the ID; both lead DoUpload to
    /// create a fresh slot.
    /// </summary>
    private async Task<bool> TryOpenFileSlot(CancellationToken cancelToken)
    {
        if (!String.IsNullOrWhiteSpace(OnServerID) && !Message.IsHighlyConfidentialMessage)
        {
            var filePresent = await MelvimexCore.Get<IApiService>().Request(c => c.FilesOut.FileByUuid.Get(OnServerID, cancelToken), Message.Account);

            if (filePresent.HasOKContent())
            {
                if (!filePresent.ContentOK.Empty && filePresent.ContentOK.Downloadable)
                {
                    UploadProgress = 1;
                    Status = EFileStatus.OnServer;
                    return true;
                }
                else if (!filePresent.ContentOK.Empty)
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
    /// Wraps the stream to report progress and speed, runs DoUploadBinary and maps its result: true
    /// finishes at full progress, null (throttled) also resets the attempt counter, false resets
    /// progress only. A cancellation removes the server slot and is rethrown to DoUpload.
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
            // Update progress only 5 times/sec since GUI thread updates are expensive
            if (progressTimer.ElapsedMilliseconds > 200 && args.StreamLength > 0)
            {
                var lockTaken = false;
                try
                {
                    lockTaken = Monitor.TryEnter(_progressLock);
                    if (lockTaken)
                    {
                        updateTime += progressTimer.Elapsed.TotalSeconds;
                        // Update upload speed once more than 0.4 s have been measured
                        if (updateTime > 0.4)
                        {
                            // Exponential moving average giving the new sample about 3.3% weight,
                            // e.g. previous 1000 B/s and a new 2000 B/s sample give about 1033
                            // B/s; the first sample is used as it is.
                            var upSpeed = (args.StreamPosition - lastPosition) / updateTime;
                            UpLoadSpeed = UpLoadSpeed == 0 ? upSpeed : 0.9666600 * UpLoadSpeed + 0.03334 * upSpeed;
                            lastPosition = args.StreamPosition;
                            updateTime = 0;
                        }
                        // Progress is bytes read over total length, e.g. 30 MB read of 120 MB
                        // gives 0.25.
                        UploadProgress = args.StreamPosition / (double)args.StreamLength;
                        progressTimer.Restart();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_progressLock);
                    }
                }
            }
        };

        UpLoadSpeed = 0;
        var upload = DoUploadBinary(progressStream, cancelToken);
        Status = EFileStatus.Uploading;
        try
        {
            var success = await upload;
            if (success == true)
            {
                UploadProgress = 1;
                return true;
            }
            else if (success == null)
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
    /// Starts over when the account is removed or its canonical address differs, ignoring case,
    /// from the stored one; with the same account, a file still Local is resumed while keeping any
    /// finished state.
    /// </summary>
    private void UpdateAccount()
    {
        if (Message.Account == null)
        {
            _accountID = null;
            ResetFile(startUploading: true);
        }
        else if (!String.Equals(_accountID, Message.Account?.EmailAddress.Canonical, StringComparison.OrdinalIgnoreCase))
        {
            _accountID = Message.Account.EmailAddress.Canonical;
            ResetFile(startUploading: true);
        }
        else if (Status == EFileStatus.Local)
        {
            ResetFile(keepIfCompleted: true, startUploading: true);
        }
    }

    /// <summary>
    /// Runs on the upload task under _uploadLock and waits on the async helpers with GetResult,
    /// blocking this worker thread. The order is: deleted or unsecured check, reuse of existing
    /// server content, file existence, open the stream, make sure a slot exists, then upload.
    /// </summary>
    private void DoUpload(CancellationToken cancelToken)
    {
        if (Message.IsHighlyConfidentialMessage)
        {
            MelvimexCore.Get<ILogger>().LogMessage($"File upload canceled for file with Identifier.Name '{Identifier?.Name}' because the message is highly confidential. ", ELogLevel.Info);
            return;
        }

        if (SynchronizationContext.Current == null)
        {
            MelvimexCore.Get<ILogger>().LogMessage($"SynchronizationContext.Current is null. Expected this to be sync context free!!!", ELogLevel.Warning);
        }

        lock (_uploadLock)
        {
            try
            {
                MelvimexCore.Get<ILogger>().LogMessage($"File upload starting for file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Info);
                _uploadRetryCounter++;

                if (cancelToken.IsCancellationRequested)
                {
                    cancelToken.ThrowIfCancellationRequested();
                }

                // Deleted or unsecured files stop here and fall back to Local.
                if (_deleted || !Secured)
                {
                    Status = EFileStatus.Local;
                    return;
                }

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
                Stream uploadStream = null;

                try
                {
                    try
                    {
                        uploadStream = CreateStream();
                    }
                    catch (Exception ex)
                    {
                        Status = EFileStatus.NotAccessible;
                        _melvimexLogReporter.LogError($"File with Identifier.Name '{Identifier?.Name}' not accessible (Either being written or processed by another thread or does not exist)", ex, ELogLevel.Info, Message?.Account);
                        return;
                    }

                    // After more than 20 attempts the server slot is dropped, so TryCreateFileSlot
                    // below creates a new one; the status set here is replaced by the result of
                    // this run.
                    if (_uploadRetryCounter > 20)
                    {
                        ResetFile(startUploading: false, removeFromServer: true);
                        Status = EFileStatus.UploadFailedCanRetry;
                    }

                    if (!TryCreateFileSlot(cancelToken).GetAwaiter().GetResult())
                    {
                        Status = EFileStatus.UploadFailedCanRetry;
                        MelvimexCore.Get<ILogger>().LogMessage($"TryCreateFileSlot failed for file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Debug, Message?.Account);
                        return;
                    }

                    if (TryUploadStream(cancelToken, uploadStream).GetAwaiter().GetResult())
                    {
                        Status = EFileStatus.OnServer;
                        MelvimexCore.Get<ILogger>().LogMessage($"File upload finished for file with Identifier.Name '{Identifier?.Name}'. Secured is {Secured}. IsUploaded is {IsUploaded}. ", ELogLevel.Debug);
                    }
                    else
                    {
                        Status = EFileStatus.UploadFailedCanRetry;
                        MelvimexCore.Get<ILogger>().LogMessage($"File upload failed (UploadFailedCanRetry) file with Identifier.Name '{Identifier?.Name}'. Secured is {Secured}. IsUploaded is {IsUploaded}. ", ELogLevel.Debug);
                    }
                }
                catch (TaskCanceledException ex)
                {
                    // Cancellation is only logged; the status set earlier in this run stays as it
                    // is.
                    _melvimexLogReporter.LogException(ex, ELogLevel.Info, Message?.Account);
                }
                catch (Exception ex)
                {
                    if (!cancelToken.IsCancellationRequested)
                    {
                        Status = EFileStatus.UploadFailedCanRetry;
                    }
                    _melvimexLogReporter.LogException(ex, ELogLevel.Error, Message?.Account);
                }
                finally
                {
                    // Closes the stream on every path once it was opened, including the read side
                    // of a zip.
                    uploadStream?.Close();
                }
            }
            catch (Exception ex)
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    Status = EFileStatus.UploadFailedCanRetry;
                }
                _melvimexLogReporter.LogException(ex, ELogLevel.Info, Message?.Account);
                MelvimexCore.Get<ILogger>().LogMessage($"File upload canceled for file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Info);
            }
            finally
            {
                // Failed runs that can be retried start again after 2 seconds. Files from Melvimex
                // skip the loader and path checks in StartUploading.
                if (CanRetry)
                {
                    // Files attached via Melvimex retry straight through CheckAndUpload with their
                    // current path; other files go back through StartUploading.
                    MelvimexCore.Get<ILogger>().LogMessage($"File upload retry #{_uploadRetryCounter} for file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Info);

                    if (IsAttachedViaMelvimex)
                    {
                        TimerUtils.DelayedStart(TimeSpan.FromSeconds(2), () => CheckAndUpload());
                    }
                    else
                    {
                        TimerUtils.DelayedStart(TimeSpan.FromSeconds(2), () => StartUploading());
                    }
                }
                else if (Status == EFileStatus.UploadFailedCanRetry && _uploadFileRetryCounter > 10)
                {
                    // Once RestartUploading has run more than 10 times, a failed run becomes final
                    // and no retry is scheduled.
                    MelvimexCore.Get<ILogger>().LogMessage($"File upload failed (UploadFailedCannotRetry), maximum retry attempts reached for file with Identifier.Name '{Identifier?.Name}'", ELogLevel.Error);
                    Status = EFileStatus.UploadFailedCannotRetry;
                }
            }
        }
    }

    /// <summary>
    /// Worker loop: takes parts from the splitter until it returns null or the token is cancelled.
    /// A failed part is retried every 0.5 s with no attempt limit until it succeeds or the token is
    /// cancelled; part numbers sent to the server are one-based (PartId + 1).
    /// </summary>
    private async Task UploadPart(BufferedStreamSplitter splitter, ProgressStream parentStream, CancellationToken cancelToken)
    {
        while (!cancelToken.IsCancellationRequested)
        {
            // Retrieve the next part we need to upload (with locking inside)
            using (var next = await splitter.Next())
            {
                if (next == null)
                {
                    break;
                }

                var success = false;
                var retryCount = 0;
                while (!success)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }

                    ProgressStream stream = null;
                    try
                    {
                        using (var inStream = next.Data)
                        using (stream = new ProgressStream(inStream, next.Size))
                        {
                            // Each attempt registers its own progress stream with the parent, then
                            // removes it below and passes along whether the attempt succeeded.
                            parentStream.AddSubProgress(stream);

                            var response = await MelvimexCore.Get<IApiService>().Request(c => c.FilesOut.FileByUuid.Multipart.PartById.Put(OnServerID, (int)next.PartId + 1,
                                       new Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart.PartById.PutRequestParameter
                                       {
                                           DataStream = stream,
                                           ContentLength = next.Size
                                       }, cancelToken), Message.Account);

                            if (response.IsOK)
                            {
                                success = true;
                            }
                            else
                            {
                                // Not successful, so retry uploading this part again.
                                _melvimexLogReporter.LogMessage($"Part of multipart upload failed with unexpected response: '{response.StatusCode}'", ELogLevel.Error);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (!cancelToken.IsCancellationRequested)
                        {
                            _melvimexLogReporter.LogMessage($"Part of multipart upload failed for file with Identifier.Name '{Identifier?.Name}' with exception: {ex}", ELogLevel.Error);
                        }
                    }

                    parentStream.RemoveSubProgress(stream, success);

                    if (!success && !cancelToken.IsCancellationRequested)
                    {
                        // Give it a small breather before the part is retried
                        await Task.Delay(TimeSpan.FromSeconds(0.5));
                        retryCount++;
                        _melvimexLogReporter.LogMessage($"Retrying part: {next.PartId + 1} of file with Identifier.Name '{Identifier?.Name}' and OnServerID {OnServerID} again for the: {retryCount} time", ELogLevel.Error);
                    }
                }
            }
        }
    }
}
