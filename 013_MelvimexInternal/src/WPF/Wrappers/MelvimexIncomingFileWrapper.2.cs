/*
 * Presents a received file to the UI: download progress and speed, file type, MIME type, an icon
 * fetched from a cache, and five participant lists built from the file's opened-by info. When the
 * wrapped item changes, the download-progress subscription moves from the old item to the new one,
 * Image is re-announced and the lists are rebuilt through OnUIThread. Progress events only
 * re-announce the two progress properties. Other item changes re-announce Image, and also rebuild
 * the lists when the file name changes. ShowFileInfo refreshes the item's opened-by data before
 * raising ShowFileInfoTriggered.
 */
namespace Melvimex.Internal.WPF.Wrappers;

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Utils;
using EPropertyChanged = Melvimex.Common.Model.EPropertyChanged;
using PropertyChangedEventArgs = Melvimex.Common.Model.PropertyChangedEventArgs;

public class MelvimexIncomingFileWrapper : WrapperBase<MelvimexIncomingFile>, IAttachedFileViewModel
{
    public MelvimexIncomingFileWrapper(Dispatcher dispatcher)
        : base(dispatcher)
    {
    }

    public MelvimexIncomingFileWrapper(IMelvimexIncomingFile file, Dispatcher dispatcher)
        : base(file as MelvimexIncomingFile, dispatcher)
    {
    }

    /// <summary>
    /// The five collections are created once and are only cleared and refilled by UpdateOpenedBy,
    /// so views bound to them keep the same instances for the wrapper's lifetime.
    /// </summary>
    private readonly ObservableCollection<ParticipantWrapper> _participantsHardBouncedBy = new ObservableCollection<ParticipantWrapper>();
    private readonly ObservableCollection<ParticipantWrapper> _participantsNotYetOpenedBy = new ObservableCollection<ParticipantWrapper>();
    private readonly ObservableCollection<ParticipantWrapper> _participantsOpenedBy = new ObservableCollection<ParticipantWrapper>();
    private readonly ObservableCollection<ParticipantWrapper> _participantsQuotedBy = new ObservableCollection<ParticipantWrapper>();
    private readonly ObservableCollection<ParticipantWrapper> _participantsSoftBouncedBy = new ObservableCollection<ParticipantWrapper>();

    public double DownloadProgress
    {
        get
        {
            // Gives 0 when no item is set.
            return Item?.SaveProgress ?? 0;
        }
    }

    public long DownloadSpeed
    {
        get
        {
            // The nullable cast lets a missing item fall through to 0. A fractional speed is
            // truncated, so 2048.7 becomes 2048.
            return (long?)Item?.DownloadSpeed ?? 0;
        }
    }

    public EFileType FileType
    {
        get { return Utils.GetFileType(Item == null ? null : Item.Name); }
    }

    public string MimeType
    {
        // Unlike the neighbouring properties, this has no null guard and throws when no item is
        // set.
        get { return Item.FileType; }
    }

    public BitmapImage Image
    {
        get
        {
            // The icon is looked up by the file's extension. A finished task returns its bitmap at
            // once. Otherwise the getter returns null now and raises Image again when the task
            // ends, so the binding reads the property a second time.
            if (Item != null && !string.IsNullOrWhiteSpace(Item.Name))
            {
                Task<BitmapImage> task = _melvimexCacheFactory.GetImageIcons().GetBitmapImage(Path.GetExtension(Item.Name));

                if (task.IsCompleted)
                {
                    return task.GetAwaiter().GetResult();
                }

                // The continuation has no condition, so it raises the notification even when the
                // lookup faulted or was cancelled.
                task.ContinueWith((t) =>
                {
                    OnPropertyChanged("Image");
                });
            }

            return null;
        }
    }

    private bool _isSelected;
    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            if (_isSelected != value)
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }

    public ObservableCollection<ParticipantWrapper> ParticipantsHardBouncedBy => _participantsHardBouncedBy;

    public ObservableCollection<ParticipantWrapper> ParticipantsNotYetOpenedBy => _participantsNotYetOpenedBy;

    public ObservableCollection<ParticipantWrapper> ParticipantsOpenedBy => _participantsOpenedBy;

    public ObservableCollection<ParticipantWrapper> ParticipantsQuotedBy => _participantsQuotedBy;

    public ObservableCollection<ParticipantWrapper> ParticipantsSoftBouncedBy => _participantsSoftBouncedBy;

    public void ShowFileInfo()
    {
        // The opened-by data is refreshed on the item before any handler runs, and a missing item
        // is skipped. Copying the handler to a local keeps the null check and the call on the same
        // delegate.
        Item?.UpdateOpenedBy();
        CallWrapper.WrapCall(() =>
        {
            var handler = ShowFileInfoTriggered;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        });
    }

    public Task<MemoryStream> Download()
    {
        // Delegates to the item and throws if no item is set.
        return Item.Download();
    }

    public event EventHandler ShowFileInfoTriggered;

    protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Every item change re-announces Image. The participant lists are rebuilt only when the
        // file name changes, and the rebuild is routed through OnUIThread because the collections
        // are bound in the UI.
        OnPropertyChanged("Image");

        if (e.ChangedProperty == EPropertyChanged.NameFile)
        {
            OnUIThread(UpdateOpenedBy);
        }
    }

    protected override void ItemChanged(MelvimexIncomingFile oldItem, MelvimexIncomingFile newItem)
    {
        base.ItemChanged(oldItem, newItem);

        if (oldItem != null)
        {
            oldItem.ProgressChangedWeak -= IncomingFile_DownloadProgressChanged;
        }

        if (newItem != null)
        {
            newItem.ProgressChangedWeak += IncomingFile_DownloadProgressChanged;
        }

        // Raised after the subscription swap, so the binding reads the icon of the new item, or
        // null if it was cleared.
        OnPropertyChanged("Image");
        OnUIThread(UpdateOpenedBy);
    }

    /// <summary>
    /// Reuses the conversation's participant with the same email when there is one. Otherwise it
    /// builds an inactive participant from the given fields. The fallback argument is evaluated
    /// before FirstOrDefault runs, so the placeholder wrapper is created on every call, even when a
    /// match exists. Item and its conversation must be non-null.
    /// </summary>
    private ParticipantWrapper GetParticipantWrapper(Participant participant)
    {
        return Item.Conversation.Participants
            .Where(p => p.Email == participant.Email)
            .Select(p => new ParticipantWrapper(p, Item.Conversation.Account, _dispatcher, false))
            .FirstOrDefault(new ParticipantWrapper(
                new ConversationParticipant { Active = false, Email = participant.Email, FullName = participant.FullName, Picture = participant.Picture, Uuid = participant.Uuid },
                Item.Conversation.Account,
                _dispatcher,
                false));
    }

    private ParticipantWrapper GetParticipantWrapper(ParticipantQuotes participant)
    {
        ParticipantWrapper result = GetParticipantWrapper(participant.Participant);
        // The count is set on the resolved wrapper, which is a new instance from the overload
        // above.
        result.QuoteCount = participant.Count;

        return result;
    }

    /// <summary>
    /// Only the two progress properties are re-announced; Image and the lists are left alone.
    /// </summary>
    private void IncomingFile_DownloadProgressChanged(object sender, UploadProgressEventArgs e)
    {
        OnPropertyChanged("DownloadProgress");
        OnPropertyChanged("DownloadSpeed");
    }

    private void UpdateOpenedBy()
    {
        // All five lists are emptied first, so a missing item or missing opened-by info leaves
        // every list empty rather than holding stale entries.
        ParticipantsOpenedBy.Clear();
        ParticipantsHardBouncedBy.Clear();
        ParticipantsSoftBouncedBy.Clear();
        ParticipantsNotYetOpenedBy.Clear();
        ParticipantsQuotedBy.Clear();

        if (Item != null && Item.OpenedByInfo != null)
        {
            var account = Item.Conversation.Account;

            if (Item.OpenedByInfo.OpenedBy != null)
            {
#pragma warning disable CA1068
                // Entries for which the account's ForEmailAddress returns true are dropped. Each
                // remaining entry is resolved to a wrapper, and each wrapper is passed to the
                // collection's Add.
                Item.OpenedByInfo.OpenedBy.Where(p => !account.ForEmailAddress(p.Email)).Select(GetParticipantWrapper).Map(ParticipantsOpenedBy.Add);
#pragma warning restore CA1068
            }
            
            if (Item.OpenedByInfo.NotYetOpenedBy != null)
            {
#pragma warning disable CA1068
                Item.OpenedByInfo.NotYetOpenedBy.Where(p => !account.ForEmailAddress(p.Email)).Select(GetParticipantWrapper).Map(ParticipantsNotYetOpenedBy.Add);
#pragma warning restore CA1068
            }

            if (Item.OpenedByInfo.HardBouncedBy != null)
            {
#pragma warning disable CA1068
                Item.OpenedByInfo.HardBouncedBy.Where(p => !account.ForEmailAddress(p.Email)).Select(GetParticipantWrapper).Map(ParticipantsHardBouncedBy.Add);
#pragma warning restore CA1068
            }

            if (Item.OpenedByInfo.SoftBouncedBy != null)
            {
#pragma warning disable CA1068
                Item.OpenedByInfo.SoftBouncedBy.Where(p => !account.ForEmailAddress(p.Email)).Select(GetParticipantWrapper).Map(ParticipantsSoftBouncedBy.Add);
#pragma warning restore CA1068
            }

            if (Item.OpenedByInfo.QuotedBy != null)
            {
#pragma warning disable CA1068
                // Unlike the other four lists, the quoted list applies no account filter, so it
                // can contain the account's own entries along with their quote counts.
                Item.OpenedByInfo.QuotedBy.Select(GetParticipantWrapper).Map(ParticipantsQuotedBy.Add);
#pragma warning restore CA1068
            }
        }
    }
}
