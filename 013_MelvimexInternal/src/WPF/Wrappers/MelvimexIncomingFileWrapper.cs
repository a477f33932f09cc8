/*
 * Presents an incoming file to the WPF UI. It exposes download progress and speed, an
 * extension-based icon and five participant lists grouped by opened, not yet opened, hard bounced,
 * soft bounced and quoted status. When the wrapped item is replaced, the progress handler moves
 * from the old item to the new one, Image is raised and the lists are rebuilt through OnUIThread.
 * Later item property changes always raise Image but rebuild the lists only for OpenedBy.
 * ShowFileInfo refreshes the item's opened-by data before raising ShowFileInfoTriggered inside
 * CallWrapper.WrapCall.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Utils;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <inheritdoc/>
    public class MelvimexIncomingFileWrapper : WrapperBase<MelvimexIncomingFile>, IAttachedFileViewModel
    {
        /// <summary>
        /// A null item reads as 0 progress and 0 speed.
        /// </summary>
        public double DownloadProgress => Item?.SaveProgress ?? 0;
        public long DownloadSpeed => (long)(Item?.DownloadSpeed ?? 0);
        public EFileType FileType => Utils.Utils.GetFileType(Item?.Name);
        public string MimeType => Item.FileType;
        /// <summary>
        /// These collections are get-only, so UpdateOpenedBy clears and refills the same instances
        /// rather than replacing them.
        /// </summary>
        public ObservableCollection<ParticipantWrapper> ParticipantsHardBouncedBy { get; } = new ObservableCollection<ParticipantWrapper>();
        public ObservableCollection<ParticipantWrapper> ParticipantsNotYetOpenedBy { get; } = new ObservableCollection<ParticipantWrapper>();
        public ObservableCollection<ParticipantWrapper> ParticipantsOpenedBy { get; } = new ObservableCollection<ParticipantWrapper>();
        public ObservableCollection<ParticipantWrapper> ParticipantsQuotedBy { get; } = new ObservableCollection<ParticipantWrapper>();
        public ObservableCollection<ParticipantWrapper> ParticipantsSoftBouncedBy { get; } = new ObservableCollection<ParticipantWrapper>();
        public BitmapImage Image
        {
            get
            {
                if (Item != null && !string.IsNullOrWhiteSpace(Item.Name))
                {
                    // The icon is keyed by the extension alone, so "report.pdf" asks the icon
                    // cache for ".pdf". A null item or a blank name gives null.
                    Task<BitmapImage> bitmapCreationTask = _melvimexCacheFactory.GetImageIcons().GetBitmapImage(Path.GetExtension(Item.Name));
                    if (bitmapCreationTask.IsCompleted)
                    {
                        // When the cache task has already finished, the bitmap is returned
                        // synchronously.
                        return bitmapCreationTask.GetAwaiter().GetResult();
                    }
                    else
                    {
                        // Otherwise the getter returns null for now and raises Image once the task
                        // completes, so a bound reader asks again and takes the finished branch.
                        bitmapCreationTask.ContinueWith(t =>
                        {
                            OnPropertyChanged(nameof(Image));
                        });
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets whether the file is selected in the UI.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Only a real change stores the value and raises IsSelected.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        private bool _isSelected = false;

        public event EventHandler ShowFileInfoTriggered;

        /// <inheritdoc/>
        public MelvimexIncomingFileWrapper(Dispatcher dispatcher) : base(dispatcher) { }

        /// <inheritdoc/>
        public MelvimexIncomingFileWrapper(IMelvimexIncomingFile file, Dispatcher dispatcher) : base(file as MelvimexIncomingFile, dispatcher) { }
        public void ShowFileInfo()
        {
            // The item's opened-by data is refreshed before listeners are told to show the file
            // info. A null item skips the refresh but the event is still raised.
            Item?.UpdateOpenedBy();
            CallWrapper.WrapCall(() =>
            {
                ShowFileInfoTriggered?.Invoke(this, EventArgs.Empty);
            });
        }

        public Task<MemoryStream> Download()
        {
            return Item.Download();
        }

        /// <inheritdoc/>
        protected override void Item_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e)
        {
            // Every item property change refreshes Image, while only an OpenedBy change also
            // rebuilds the participant lists.
            OnPropertyChanged(nameof(Image));

            if (e.ChangedProperty == EPropertyChanged.OpenedBy)
            {
                OnUIThread(UpdateOpenedBy);
            }
        }

        /// <inheritdoc/>
        protected override void ItemChanged(MelvimexIncomingFile oldItem, MelvimexIncomingFile newItem)
        {
            base.ItemChanged(oldItem, newItem);

            // remove handlers from the previous item; if there was a previous item
            if (oldItem != null)
            {
                // Unsubscribing the old item stops its progress events from updating this wrapper
                // after the swap.
                oldItem.ProgressChangedWeak -= IncomingFile_DownloadProgressChanged;
            }

            // add handler to the new item; if there is a new item
            if (newItem != null)
            {
                newItem.ProgressChangedWeak += IncomingFile_DownloadProgressChanged;
            }

            OnPropertyChanged(nameof(Image));

            // A null new item leaves all five lists empty, because UpdateOpenedBy clears them
            // before checking Item.
            OnUIThread(UpdateOpenedBy);
        }
        private ParticipantWrapper GetParticipantWrapper(Melvimex.Communication.Api.Models.Participant participant)
        {
            // Wraps the conversation participant whose Email equals the given one, taking the
            // first match. With no match, it wraps a new inactive ConversationParticipant copied
            // from the API participant's email, name, picture and Uuid. Either way, each call
            // creates a new wrapper.
            return Item.Conversation.Participants.Where(p => p.Email == participant.Email).Select(p => new ParticipantWrapper(p, Item.Conversation.Account, _dispatcher, false))
                .FirstOrDefault() ?? new ParticipantWrapper(new Melvimex.Communication.Api.Models.ConversationParticipant() { Active = false, Email = participant.Email, FullName = participant.FullName, Picture = participant.Picture, Uuid = participant.Uuid }, Item.Conversation.Account, _dispatcher, false);
        }

        private ParticipantWrapper GetParticipantWrapper(Melvimex.Communication.Api.Models.ParticipantQuotes participant)
        {
            ParticipantWrapper result = GetParticipantWrapper(participant.Participant);
            // The quote count is set on a wrapper that was just created, so it affects no other
            // list's entries.
            result.QuoteCount = participant.Count;
            return result;
        }

        private void IncomingFile_DownloadProgressChanged(object sender, UploadProgressEventArgs e)
        {
            OnPropertyChanged(nameof(DownloadProgress));
            OnPropertyChanged(nameof(DownloadSpeed));
        }

        private void UpdateOpenedBy()
        {
            // All five lists are emptied first, so stale entries never survive a rebuild, even
            // when OpenedByInfo is null.
            ParticipantsOpenedBy.Clear();
            ParticipantsHardBouncedBy.Clear();
            ParticipantsSoftBouncedBy.Clear();
            ParticipantsNotYetOpenedBy.Clear();
            ParticipantsQuotedBy.Clear();
            if (Item?.OpenedByInfo != null)
            {
                var account = Item.Conversation.Account;

                // Entries whose email makes account.ForEmailAddress return true are dropped. Each
                // remaining participant is wrapped and handed to Map with the target list's Add.
                Item?.OpenedByInfo?.OpenedBy?.Where(p => !account.ForEmailAddress(p.Email))?.Select(GetParticipantWrapper)?.Map(ParticipantsOpenedBy.Add);
                Item?.OpenedByInfo?.NotYetOpenedBy?.Where(p => !account.ForEmailAddress(p.Email))?.Select(GetParticipantWrapper)?.Map(ParticipantsNotYetOpenedBy.Add);
                Item?.OpenedByInfo?.HardBouncedBy?.Where(p => !account.ForEmailAddress(p.Email))?.Select(GetParticipantWrapper)?.Map(ParticipantsHardBouncedBy.Add);
                Item?.OpenedByInfo?.SoftBouncedBy?.Where(p => !account.ForEmailAddress(p.Email))?.Select(GetParticipantWrapper)?.Map(ParticipantsSoftBouncedBy.Add);
                // Quoted entries are ParticipantQuotes, so they go through the overload that
                // copies Count. Unlike the other four groups, they are not filtered by account.
                Item?.OpenedByInfo?.QuotedBy?.Select(GetParticipantWrapper)?.Map(ParticipantsQuotedBy.Add);
            }
        }
    }
}
