/*
 * Holds process-wide UI state in one lazily created ApplicationStateValue. Every ApplicationState
 * instance forwards Value to that same singleton, so all consumers share one state. Setters go
 * through ObservableObject.SetProperty, which raises PropertyChanging and PropertyChanged only
 * when the new value differs under EqualityComparer<T>.Default. The collections are get-only
 * mutable instances, and changes to their contents raise no notifications.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using Melvimex.Accounts;
using Melvimex.Mail;
using Melvimex.Messages;

namespace Melvimex
{
    public class ApplicationState : IApplicationState
    {
        public IApplicationStateValue Value => ApplicationStateInstance.Instance.Value;
    }

    [Obsolete("DO NOT USE! Only 'public' for legacy reasons. This will become an internal class in the future.")]
    public class ApplicationStateInstance
    {
        /// <summary>
        /// Lazy&lt;T&gt; with the default mode is thread-safe, so the constructor runs once even
        /// when first accesses happen concurrently.
        /// </summary>
        private static readonly Lazy<ApplicationStateInstance> _lazy = new Lazy<ApplicationStateInstance>(() => new ApplicationStateInstance());

        [Obsolete("DO NOT USE! Only 'public' for legacy reasons. This will become an internal class in the future.")]
        public static ApplicationStateInstance Instance => _lazy.Value;
        /// <summary>
        /// The constructor is private, so Instance is the only source of the object.
        /// </summary>
        private ApplicationStateInstance()
        {
            Value = new ApplicationStateValue();
        }

        public IApplicationStateValue Value { get; }
    }

    internal class ApplicationStateValue : ObservableObject, IApplicationStateValue
    {
        private IMelvimexMessageBase _currentMessage;
        private CultureInfo _culture;


        private bool _isBusySending;

        private bool _isAccountsComplete;
        private string _lastEntryIdReportedAsInOutbox;
        private string _entryIdForSelectionWasCleared;
        private string _lastSelectedFolderEntryId;
        private bool _isSelectedFolderChanged;
        private bool _isFirstMessageRenderingCompleted;
        private bool _isMailViewEnabled;

        private Dictionary<int, ContextType> _mailItemWindowState = new Dictionary<int, ContextType>();

        /// <summary>
        /// Starts as null. ResourceProviderBase reads this value when no culture is passed to it.
        /// </summary>
        public CultureInfo Culture
        {
            get { return _culture; }
            set { SetProperty(ref _culture, value); }
        }

        public IMelvimexMessageBase CurrentMessage
        {
            get { return _currentMessage; }
            set { SetProperty(ref _currentMessage, value); }
        }

        public bool IsBusySending
        {
            get => _isBusySending;
            set => SetProperty(ref _isBusySending, value);
        }

        public bool IsAccountsSetupComplete
        {
            get => _isAccountsComplete;
            set => SetProperty(ref _isAccountsComplete, value);
        }

        public string EntryIdForSelectionWasCleared
        {
            get => _entryIdForSelectionWasCleared;
            set => SetProperty(ref _entryIdForSelectionWasCleared, value);
        }

        public string LastEntryIdReportedAsInOutbox
        {
            get => _lastEntryIdReportedAsInOutbox;
            set => SetProperty(ref _lastEntryIdReportedAsInOutbox, value);
        }

        public string LastSelectedFolderEntryId
        {
            get => _lastSelectedFolderEntryId;
            set => SetProperty(ref _lastSelectedFolderEntryId, value);
        }

        public bool IsSelectedFolderChanged
        {
            get => _isSelectedFolderChanged;
            set => SetProperty(ref _isSelectedFolderChanged, value);
        }

        public bool IsFirstMessageRenderingCompleted
        {
            get => _isFirstMessageRenderingCompleted;
            set => SetProperty(ref _isFirstMessageRenderingCompleted, value);
        }

        public bool IsMailViewEnabled
        {
            get => _isMailViewEnabled;
            set => SetProperty(ref _isMailViewEnabled, value);
        }

        /// <summary>
        /// Assigning a new dictionary raises notifications, but adding or removing entries does
        /// not, because only the reference is compared.
        /// </summary>
        public Dictionary<int, ContextType> MailItemWindowState
        {
            get => _mailItemWindowState;
            set => SetProperty(ref _mailItemWindowState, value);
        }

        /// <summary>
        /// Backed by a List, so the same EntryId can appear more than once with either flag.
        /// </summary>
        public ICollection<(string EntryId, bool IsSentFromBackgroundSend)> OutboxFolderEntryIds { get; } = new List<(string EntryId, bool IsSentFromBackgroundSend)>();

        public ICollection<IAccountFragment> AccountFragments { get; } = new List<IAccountFragment>();

        /// <summary>
        /// The HashSet ignores a Guid that is already present, and Add then returns false.
        /// </summary>
        public HashSet<Guid> SyncingMessages { get; } = new HashSet<Guid>();
    }

    
}
