/*
 * Tracks one server-side conversation for a mail account: it loads the conversation's metadata,
 * sets up access from its share, pages in its messages, rewrites their HTML bodies and keeps a set
 * of attachment and inline-image files. UpdateOwner binds the account, and
 * RetrieveConversationAsync fetches metadata and calls InitAccess, which builds a
 * MelvimexIncomingAccess. When that access reports full access, GetAllMessagesAsync loads every
 * message in blocks of 100 and passes each through AddMessageAsync. It then advances the read
 * marker, registers for web-socket pushes and starts polling. Each poll runs RegularUpdate, and
 * ScheduleConversationUpdate throttles UpdateConversation to about one run per ten seconds, which
 * merges server changes through AddOrUpdateMessageAsync. A static field marks the single active
 * conversation, and only that one keeps re-arming its poll.
 */
using Melvimex.Common.Types;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Utils;
using Melvimex.Communication;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Mail;
using Melvimex.Messages;
using ConversationResource = Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid;
using MessagesResource = Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages;
using MessageByIdResource = Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById;
using OpenedByResource = Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.OpenedBy;
using VerificationResource = Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.ParticipantUuidVerification;
using AdoptShareKeyResource = Melvimex.Communication.Api.Resources.Keys.AdoptShareKey;
using ImageResizeResource = Melvimex.Communication.Api.Resources.Media.ImageResize;
using InShareResource = Melvimex.Communication.Api.Resources.SharesIn.InShareUuid;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// Change notifications go out through OnPropertyChanged with an EPropertyChanged value, so
    /// views refresh on those events rather than by watching the collections. Most message
    /// operations look the message up in the loaded list by id and return false when it is not
    /// loaded or when no account is bound.
    /// </summary>
    public class MelvimexIncomingConversation : MelvimexBase, IMelvimexIncomingConversation
    {
        #region Constructor

        /// <summary>
        /// Only empty collections and the id are set here. Account stays null until UpdateOwner
        /// runs, and Access until InitializeAccess runs, so most operations return false or do
        /// nothing before both have happened.
        /// </summary>
        public MelvimexIncomingConversation(string conversationId)
        {
            _messages = new List<ConversationMessageResponse>();
            Events = new List<ConversationEvent>();
            _messageOpenData = new Dictionary<long, OpenedByResource.GetOKContent>();
            // The backing field is written directly so construction raises no property change. The
            // conversation counts as a Melvimex conversation until a metadata request answers
            // NotFound.
            _isMelvimexConversation = true;
            _retreiveLock = new SimpleAsyncLock();
            _retreiveMsgLock = new SimpleAsyncLock();
            _adoptRequested = false;
            _retryCounter = 0;
            _participants = new List<ConversationParticipant>();
            ConversationId = conversationId;
            _externalImageSources = new Dictionary<string, string>();
        }

        #endregion

        #region Fields

        /// <summary>
        /// A blocked external image gets a placeholder src made of this prefix followed by a new
        /// Guid. The original URL is kept under that placeholder in _externalImageSources.
        /// </summary>
        private const string EXTERNALIMAGESOURCE_SRC_PREFIX = "externalImageSource_";
        /// <summary>
        /// Page size for message requests. With MessageCounter 250, the loops request offset 0
        /// count 100, offset 100 count 100, then offset 200 count 50.
        /// </summary>
        private const int MAX_MESSAGES_PER_BLOCK = 100;

        /// <summary>
        /// Matches src= with a single or double quote around a placeholder value. Group 1 is the
        /// opening quote, group 2 the placeholder and group 3 the closing quote. The lazy .*? stops
        /// at the first following quote, so group 2 is exactly the key stored in
        /// _externalImageSources.
        /// </summary>
        private readonly string EXTERNALIMAGESOURCE_SRC_REGEX = $"src=(\"|')({EXTERNALIMAGESOURCE_SRC_PREFIX}.*?)(\"|')";
        /// <summary>
        /// Captures any src attribute value in group 2, with the quotes in groups 1 and 3, so a
        /// rewrite can rebuild the attribute with the same quoting. The lazy .*? also matches an
        /// empty value such as src="".
        /// </summary>
        private const string NON_EMPTY_SRC_REGEX = "src=(\"|')(.*?)(\"|')";
        /// <summary>
        /// The throttle window in seconds, used by RetrieveConversation and
        /// ScheduleConversationUpdate. It is also the delay given to a run that has to wait.
        /// </summary>
        private const int UPDATE_CONVERSATION_INTERVAL = 10;

        /// <summary>
        /// Each metadata failure other than NotFound raises _retryCounter. Once the counter reaches
        /// this limit, no further retry is scheduled.
        /// </summary>
        private const int MAX_RETRIES_FOR_UPDATE_CONVERSATION = 3;

        /// <summary>
        /// Static, so it is shared by every instance: at most one conversation is active in the
        /// process. Writes happen under _currentActiveLock, and IsActive compares against it by
        /// reference.
        /// </summary>
        private static IMelvimexIncomingConversation _currentActive;
        private static readonly object _currentActiveLock = new();
        /// <summary>
        /// Serialises the scheduling decisions in RetrieveConversation and
        /// ScheduleConversationUpdate. Without it, two callers could both read the same _lastUpdate
        /// and queue flag and schedule duplicate runs.
        /// </summary>
        private readonly object _decideLock = new();

        /// <summary>
        /// Opened-by details keyed by message id, written by GetMessageReadBy on a scheduler queue.
        /// Code that touches it locks on the dictionary itself.
        /// </summary>
        private readonly Dictionary<long, OpenedByResource.GetOKContent> _messageOpenData;
        /// <summary>
        /// Both locks are taken with a zero timeout. A second concurrent caller therefore gets an
        /// UnLocker without HasLock and returns false instead of waiting. This lock guards metadata
        /// loading, and the next one guards full message paging.
        /// </summary>
        private readonly SimpleAsyncLock _retreiveLock;
        private readonly SimpleAsyncLock _retreiveMsgLock;

        /// <summary>
        /// Maps each placeholder src, for example the prefix plus a Guid, to the external URL it
        /// replaced. FilterInlineAttachmentsAsync fills it and RestoreExternalImageSourcesAsync
        /// reads it. Entries are not removed here.
        /// </summary>
        private readonly IDictionary<string, string> _externalImageSources;
        /// <summary>
        /// Replaced wholesale from each metadata response. CheckParticipantForMessage also appends
        /// message senders that are not yet listed.
        /// </summary>
        private readonly List<ConversationParticipant> _participants;

        /// <summary>
        /// Set before the first adopt request, so a share token is adopted at most once per object,
        /// even when that request fails.
        /// </summary>
        private bool _adoptRequested;
        /// <summary>
        /// Starts from the server's read marker and only moves forward, to the Created time of the
        /// newest loaded message.
        /// </summary>
        private DateTimeOffset _currentReadMarker;
        private bool _isMelvimexConversation;
        private List<ConversationMessageResponse> _messages;
        private bool _retrievingData;

        /// <summary>
        /// The counter only grows. At most three retries are scheduled over the object's lifetime,
        /// and once the counter is above zero every later RetrieveConversationAsync call first
        /// waits two seconds.
        /// </summary>
        private int _retryCounter;
        /// <summary>
        /// Set when a scheduled run starts, not when it is queued. It is shared by both scheduling
        /// paths, and its initial DateTime.MinValue makes the first check see the interval as
        /// elapsed.
        /// </summary>
        private DateTime _lastUpdate;

        /// <summary>
        /// True while a delayed RetrieveConversation run is queued. The next field does the same
        /// for ScheduleConversationUpdate, so each path keeps its own pending run.
        /// </summary>
        private bool _conversationInQueueToUpdateRetrieveConv;
        private bool _conversationInQueueToUpdateUpdateConv;

        #endregion

        #region Properties

        /// <summary>
        /// Replaced by InitializeAccess. GetAllMessagesAsync, SendMessageToConnectedServiceAsync
        /// and the paging in UpdateConversation read its AccessGrant.
        /// </summary>
        public MelvimexIncomingAccess Access { get; set; }
        public IMelvimexAccount Account { get; protected set; }

        /// <summary>
        /// Set by GetAllMessagesAsync, by UpdateConversation and by the NotFound path of
        /// RetrieveConversationAsync. Invalidate clears it.
        /// </summary>
        public bool AllDataReceived { get; private set; }

        public bool BlockForwardReply { get; private set; }

        public bool ContainsNonCachedExternalImages { get; set; }

        public string ConversationId { get; }

        public EmailAddress Email { get; protected set; }

        public IEnumerable<ConversationEvent> Events { get; private set; }

        public bool ExternalImagesAllowedByUser { get; set; }

        public long FileCounter { get; private set; }

        /// <summary>
        /// Keyed by the file's IdOnServer and the owning message id as a string. AddFile and
        /// AddFileAsync check for duplicates by different fields before inserting.
        /// </summary>
        public ConcurrentDictionary<(string, string), IMelvimexIncomingFile> Files { get; } =
            new ConcurrentDictionary<(string, string), IMelvimexIncomingFile>();

        /// <summary>
        /// Files is created once and never replaced, so the projection is not null. It can still
        /// yield null names for null entries.
        /// </summary>
        public IEnumerable<string> FileNames => Files?.Select(x => x.Value?.Name);

        /// <summary>
        /// A reference comparison with the static active conversation, read without taking
        /// _currentActiveLock.
        /// </summary>
        public bool IsActive => _currentActive == this;

        /// <summary>
        /// Raises IsMelvimexConversation only when the value actually changes, so repeated metadata
        /// loads do not cause redundant refreshes.
        /// </summary>
        public bool IsMelvimexConversation
        {
            get
            {
                return _isMelvimexConversation;
            }
            set
            {
                if ( _isMelvimexConversation != value )
                {
                    _isMelvimexConversation = value;
                    OnPropertyChanged( EPropertyChanged.IsMelvimexConversation );
                }
            }
        }

        public long MessageCounter { get; private set; }

        /// <summary>
        /// The lock guards only the moment of wrapping. ReadOnlyDictionary wraps the live
        /// dictionary rather than copying it, so later writes from GetMessageReadBy show through
        /// the returned view.
        /// </summary>
        public ReadOnlyDictionary<long, OpenedByResource.GetOKContent> MessageOpenData
        {
            get
            {
                lock ( _messageOpenData )
                {
                    return new ReadOnlyDictionary<long, OpenedByResource.GetOKContent>( _messageOpenData );
                }
            }
        }

        /// <summary>
        /// Exposes the current list object. GetAllMessagesAsync replaces _messages, so a reference
        /// taken earlier keeps pointing at the old list.
        /// </summary>
        public IEnumerable<ConversationMessageResponse> Messages => _messages;

        /// <summary>
        /// When true and the account is logged in, RetrieveConversationAsync returns at once.
        /// Account_PropertyChanged requests metadata again while it is false.
        /// </summary>
        public bool MetaDataReceived { get; set; }

        /// <summary>
        /// When true, GetAllMessagesAsync returns false and RegularUpdate neither updates nor
        /// re-arms polling.
        /// </summary>
        public bool NotLoadFullMessage { get; set; }

        public IEnumerable<ConversationParticipant> Participants => _participants;

        /// <summary>
        /// Set by PollTrigger for an inactive conversation. RegularUpdate consumes it once the
        /// conversation is active.
        /// </summary>
        public bool PollTriggerReceived { get; set; }

        public bool RetrievingData
        {
            get
            {
                return _retrievingData;
            }
            set
            {
                if ( _retrievingData != value )
                {
                    _retrievingData = value;
                    OnPropertyChanged( EPropertyChanged.RetrievingData );
                }
            }
        }

        public bool Revoked { get; set; }

        public string ShareId { get; set; }
        public string Subject { get; private set; }

        #endregion

        #region SetActive

        /// <summary>
        /// Clears the active conversation. On their next RegularUpdate, no instance re-arms its
        /// poll until SetAsActive is called again.
        /// </summary>
        public static void SetNonMelvimexAsActive()
        {
            lock ( _currentActiveLock )
            {
                _currentActive = null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Forces an update that bypasses the poll-trigger and web-socket conditions in
        /// RegularUpdate, though still subject to the ten-second throttle.
        /// </summary>
        public void CertainChange()
        {
            RegularUpdate( true );
        }

        /// <summary>
        /// Closes the conversation and all its files
        /// </summary>
        public override async Task Close()
        {
            // The base is closed first, then each file is closed in turn. Enumerating the
            // ConcurrentDictionary does not throw if files are added or removed meanwhile.
            await base.Close();

            foreach ( KeyValuePair<(string, string), IMelvimexIncomingFile> file in Files )
            {
                await file.Value.Close();
            }
        }

        /// <inheritdoc />
        public void FileDownloadDone( MelvimexIncomingFile file )
        {
            // Forwards a finished download to this conversation's listeners, with the file as the
            // argument.
            OnPropertyChanged( EPropertyChanged.eChildDownloadFinished, file );
        }

        /// <summary>
        /// Deletes the message.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <returns></returns>
        public async Task<bool> DeleteMessageAsync( long messageId )
        {
            // Returns false without a request when the message is not loaded or no account is
            // bound.
            bool isSuccessfull = false;

            ConversationMessageResponse message = Messages.FirstOrDefault( m => m.Id == messageId );
            if ( message != null && Account != null )
            {
                // A scheduled expiration is removed before the delete, so a pending expiry action
                // does not remain attached to the message.
                if ( message.ScheduledExpiration != null )
                    await RemoveScheduledExpirationAsync( message.Id );

                MessageByIdResource.DeleteResponse response = await MelvimexCore.Get<IApiService>().Request( apiClient =>
                    apiClient.Conversations.ConversationByUuid.Messages.MessageById.Delete( ConversationId,
                        message.Id, EAction.Delete ), Account );
                isSuccessfull = response.IsOK;

                // Deleted takes the request result, so a failed request leaves or sets the message
                // as not deleted.
                message.Deleted = isSuccessfull;

                // Forces a server sync so other state, such as events, catches up with the delete.
                CertainChange();
                OnPropertyChanged( EPropertyChanged.eConversation );
            }

            return isSuccessfull;
        }

        /// <summary>
        /// Gets all messages.
        /// </summary>
        public async Task<bool> GetAllMessagesAsync()
        {
            // Loads everything only with a bound account, full access and NotLoadFullMessage off.
            // Once Account is set, Access has to exist here, since its FullAccess is read.
            if ( Account != null && Access.FullAccess && !NotLoadFullMessage )
            {
                // With a zero timeout, a load already in progress makes this call return false at
                // once. The using block releases the lock on every exit path.
                using ( SimpleAsyncLock.UnLocker locker = await _retreiveMsgLock.LockAsync(TimeSpan.FromSeconds( 0f ) ) )
                {
                    if ( !locker.HasLock )
                    {
                        return false;
                    }

                    RetrievingData = true;

                    var messages = new List<ConversationMessageResponse>();

                    // Pages by offset and count. The cast to int limits MessageCounter to the int
                    // range.
                    for ( var i = 0; i < MessageCounter; i += MAX_MESSAGES_PER_BLOCK )
                    {
                        int iFrom = i;
                        int iTo = Math.Min( i + MAX_MESSAGES_PER_BLOCK, (int)MessageCounter );

                        MessagesResource.GetResponse response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                            apiClient.Conversations.ConversationByUuid.Messages.Get( ConversationId, null, null, iFrom,
                                iTo - iFrom, Access.AccessGrant ), Account);

                        if ( response.HasOKContent() )
                        {
                            messages.AddRange( response.ContentOK.Items );
                            // Each successful page overwrites Events, so the events of the last
                            // successful page remain.
                            Events = response.ContentOK.Events;

                            foreach ( ConversationMessageResponse message in response.ContentOK.Items )
                            {
                                // Registers files and rewrites the HTML body of each message
                                // before sorting. The sorted list holds these same objects.
                                await AddMessageAsync( message );
                            }
                        }
                        else if ( response.StatusCode == HttpStatusCode.Forbidden )
                        {
                            // On Forbidden the access is reset and the loop continues with the
                            // next block, so messages from that block are absent from this load.
                            await Access.Reset();
                        }
                    }

                    // Replaces the whole list with the fetched messages ordered by id. Messages
                    // loaded earlier but not returned now are dropped.
                    _messages = messages.OrderBy( m => m.Id ).ToList();
                    var readMarker = false;
                    // Example: a server marker of 10:00 and a newest message created at 10:05 move
                    // the marker to 10:05, and a PATCH is sent. If the newest is 09:55, nothing is
                    // sent.
                    if (Messages.Any() && Messages.Last().Created > _currentReadMarker)
                    {
                        _currentReadMarker = _messages.Last().Created;
                        readMarker = true;
                    }

                    if (readMarker)
                    {
                        // Fire and forget: a failed PATCH does not affect the load, and the lambda
                        // reads _currentReadMarker only when it runs.
                        RunAndForget(() => MelvimexCore.Get<IApiService>().Request(apiClient =>
                                apiClient.Conversations.ConversationByUuid.Patch(ConversationId,
                                    new ConversationResource.PatchRequestParameter { ReadMarker = _currentReadMarker }), Account));
                    }

                    // Without arguments, the first poll waits MessagePollPeriod.
                    StartRegularUpdate();

                    // Conversations quoted by any loaded message are registered together with this
                    // one. This matches the check in PollTrigger, so a push for a quoted
                    // conversation refreshes this view.
                    IEnumerable<string> relatedConversationIds = _messages
                        .Where( m => m.Quote != null )
                        .Select( m => m.Quote.Conversation.Id );
                    MelvimexCore.Get<IMelvimexWebSocket>()
                        .RegisterForConversationUpdates( Account, relatedConversationIds.Append( ConversationId ), this );

                    // Both flags are set only after paging and registration finish, so observers
                    // see RetrievingData drop and AllDataReceived rise together with the following
                    // eConversation event.
                    RetrievingData = false;
                    AllDataReceived = true;

                    OnPropertyChanged( EPropertyChanged.eConversation );

                    return true;
                }
            }

            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clears the loaded conversation data.
        /// </summary>
        public void Invalidate()
        {
            // Forces the next RetrieveConversationAsync to fetch again. Files, participants and
            // saved external image sources are kept.
            MetaDataReceived = false;
            AllDataReceived = false;
            _messages.Clear();
        }

        /// <summary>
        /// Reacts to a push for this conversation or for any conversation quoted in a loaded
        /// message. Other ids are ignored.
        /// </summary>
        public void PollTrigger( string conversationId )
        {
            // Directly affected
            if ( conversationId == ConversationId || Messages.Any( m => m.Quote != null && m.Quote.Conversation.Id == conversationId ) )
            {
                // Update to affected is urgent
                if ( IsActive )
                {
                    RegularUpdate( true );
                }

                else
                {
                    PollTriggerReceived = true;
                }
            }
        }

        public void Refresh()
        {
            RegularUpdate( true );
        }

        /// <summary>
        /// The local expiration is cleared only on success, but the forced update and the event
        /// follow any attempt on a loaded message.
        /// </summary>
        public async Task<bool> RemoveScheduledExpirationAsync( long messageId )
        {
            bool isSuccessfull = false;

            ConversationMessageResponse message = Messages.FirstOrDefault(m => m.Id == messageId);
            if ( message != null && Account != null )
            {
                Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.ScheduledExpiration.DeleteResponse response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                    apiClient.Conversations.ConversationByUuid.Messages.MessageById.ScheduledExpiration.Delete( ConversationId,
                        message.Id), Account);
                isSuccessfull = response.IsOK;

                if ( isSuccessfull )
                    message.ScheduledExpiration = null;

                CertainChange();
                OnPropertyChanged( EPropertyChanged.eConversation );
            }

            return isSuccessfull;
        }

        /// <summary>
        /// Throttles metadata loads. Elapsed with nothing queued runs at once. Otherwise a run is
        /// queued ten seconds out, unless one is already queued inside the window. Example: the
        /// last run started 3 s ago and nothing is queued, so a run is scheduled in 10 s and the
        /// flag is set. A call 1 s later sees the flag and an unelapsed window and does nothing.
        /// </summary>
        public void RetrieveConversation()
        {
            lock (_decideLock)
            {
                TimeSpan updateTimespan = TimeSpan.FromSeconds(UPDATE_CONVERSATION_INTERVAL);
                _ = _lastUpdate;
                // True when more than ten seconds have passed since the last run started. With the
                // initial DateTime.MinValue this is true.
                var updateIntervalElapsed = DateTime.Now - updateTimespan > _lastUpdate;

                MelvimexCore.Get<ILogger>().LogMessage($"updateIntervalElapsed: {updateIntervalElapsed}, lastupdate: {_lastUpdate}, conversationinqueuetoupdate: {_conversationInQueueToUpdateRetrieveConv}", ELogLevel.Info);

                if (updateIntervalElapsed || !_conversationInQueueToUpdateRetrieveConv)
                {
                    TimeSpan delay = updateIntervalElapsed && !_conversationInQueueToUpdateRetrieveConv ? TimeSpan.FromSeconds(0) : updateTimespan;
                    // The flag marks only deferred runs, and the run below clears it when it
                    // starts. An immediate run leaves it false.
                    _conversationInQueueToUpdateRetrieveConv = delay == updateTimespan;

                    MelvimexCore.Get<ILogger>().LogMessage($"delay {delay}", ELogLevel.Info);
                    TimerUtils.DelayedStart(delay, async () =>
                    {
                        _lastUpdate = DateTime.Now;
                        if (delay == updateTimespan)
                        {
                            _conversationInQueueToUpdateRetrieveConv = false;
                        }
                        
                        // Called without a share token, so a run from here does not attempt
                        // adoption.
                        await RetrieveConversationAsync();
                    });
                }
            }
        }

        /// <summary>
        /// Loads conversation metadata at most once per login. It returns true early when metadata
        /// exists and the account is logged in, and treats NotFound as success with a non-Melvimex
        /// conversation. Other failures schedule up to 3 retries through RetrieveConversation.
        /// </summary>
        public virtual async Task<bool> RetrieveConversationAsync( string shareToken = null, IMelvimexIncomingMessage melvimexIncomingMessage = null )
        {
            if ( Account == null )
            {
                return false;
            }

            if ( string.IsNullOrWhiteSpace( ConversationId ) )
            {
                return false;
            }

            if ( MetaDataReceived && Account.IsLoggedIn )
            {
                return true;
            }

            // The lock is taken before the retry delay but HasLock is checked after it. A retrying
            // call that lost the race therefore still waits two seconds before returning false.
            SimpleAsyncLock.UnLocker locker = await _retreiveLock.LockAsync(TimeSpan.FromSeconds( 0f ) );

            try
            {
                if ( _retryCounter > 0 )
                {
                    await Task.Delay( 2000 );
                }

                if ( !locker.HasLock )
                {
                    return false;
                }

                // Adoption happens before the GET, so a conversation reachable only through the
                // share key can load in the same call.
                if ( !string.IsNullOrWhiteSpace( shareToken ) && !_adoptRequested )
                {
                    await AdoptShareKey( shareToken );
                }

                try
                {
                    ConversationResource.GetResponse response = await MelvimexCore.Get<IApiService>().Request( apiClient => apiClient.Conversations.ConversationByUuid.Get( ConversationId ), Account );
                    if ( response.HasOKContent() )
                    {
                        IsMelvimexConversation = true;

                        ConversationResource.GetOKContent content = response.ContentOK;

                        // These counters drive the paging loops in GetAllMessagesAsync and
                        // UpdateConversation.
                        MessageCounter = content.Counters.Messages;
                        FileCounter = content.Counters.Files;
                        _participants.Clear();
                        _participants.AddRange( content.Participants );
                        Subject = content.Subject;

                        _currentReadMarker = content.ReadMarker;

                        // Forward and reply are blocked whenever the response carries any
                        // SpecialId.
                        BlockForwardReply = content.SpecialId != null;

                        // Builds Access from the share. When Access reports full access,
                        // Access_PropertyChanged starts GetAllMessagesAsync.
                        await InitAccess(content.Share);

                        MetaDataReceived = true;

                        // Reads the file counter through the passed message's conversation, not
                        // through this object, before the attachment icon is added.
                        if ( melvimexIncomingMessage?.Conversation?.FileCounter > 0 )
                        {
                            MelvimexCore.Get<IPluginCaller>().AddAttachmentIcon( melvimexIncomingMessage );
                        }

                        return true;
                    }

                    if ( response.StatusCode == HttpStatusCode.NotFound )
                    {
                        IsMelvimexConversation = false;

                        RetrievingData = false;
                        AllDataReceived = true;

                        return true;
                    }

                    // Any other status schedules a throttled RetrieveConversation in the
                    // background. An exception instead returns false below without a retry.
                    if ( _retryCounter < MAX_RETRIES_FOR_UPDATE_CONVERSATION )
                    {
                        _retryCounter++;
                        RunAndForget(() =>
                        {
                            RetrieveConversation();
                        });
                    }
                }
                catch ( Exception exception )
                {
                    _melvimexLogReporter.LogException( exception, account: Account );

                    return false;
                }

                return false;
            }
            finally
            {
                // Disposing in finally releases the lock on every early return and on exceptions.
                locker?.Dispose();
            }
        }

        /// <summary>
        /// Same flow as DeleteMessageAsync with EAction.Revoke: an expiry is removed first, then
        /// Revoked takes the request result.
        /// </summary>
        public async Task<bool> RevokeMessageAsync( long messageId )
        {
            bool isSuccessfull = false;

            ConversationMessageResponse message = Messages.FirstOrDefault( m => m.Id == messageId );
            if ( message != null && Account != null )
            {
                if ( message.ScheduledExpiration != null )
                    await RemoveScheduledExpirationAsync( message.Id );

                MessageByIdResource.DeleteResponse response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                    apiClient.Conversations.ConversationByUuid.Messages.MessageById.Delete( ConversationId,
                        message.Id, EAction.Revoke), Account);

                isSuccessfull = response.IsOK;

                message.Revoked = isSuccessfull;

                CertainChange();
                OnPropertyChanged( EPropertyChanged.eConversation );
            }

            return isSuccessfull;
        }

        /// <summary>
        /// Delivers a loaded message to the service given by serviceId with the current access
        /// grant. No local state changes and no event is raised.
        /// </summary>
        public async Task<bool> SendMessageToConnectedServiceAsync( long messageId, string serviceId )
        {
            var successfull = false;

            ConversationMessageResponse message = Messages.FirstOrDefault(m => m.Id == messageId);
            if ( message != null && Account != null )
            {
                Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Service.PostResponse response = await MelvimexCore.Get<IApiService>().Request( apiClient =>
                    apiClient.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Service.Post( ConversationId,
                        message.Id, Access.AccessGrant, new Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Service.PostRequestParameter { Uuid = serviceId } ), Account);
                successfull = response.IsOK;
            }

            return successfull;
        }

        /// <summary>
        /// Makes this the single active conversation and polls at once with priority 1. Later
        /// RegularUpdate passes keep polling while it stays active.
        /// </summary>
        public void SetAsActive()
        {
            lock ( _currentActiveLock )
            {
                _currentActive = this;
                StartRegularUpdate( true, 1 );
            }
        }

        /// <summary>
        /// The old account's handler is detached first, so a rebind to the same account does not
        /// subscribe twice. A failed lookup leaves Account null and is logged, and the Account
        /// event is raised in both cases.
        /// </summary>
        public virtual void UpdateOwner( EmailAddress email )
        {
            Email = email;

            if (Account != null)
            {
                Account.PropertyChanged -= Account_PropertyChanged;
            }

            Account = MelvimexCore.Get<IAccountManager>().GetAccount(email) as IMelvimexAccount;
            if ( Account != null )
            {
                Account.PropertyChanged += Account_PropertyChanged;
            }
            else
            {
                MelvimexCore.Get<ILogger>().LogMessage( "Account for email address " + email.Canonical + " is null" , ELogLevel.Info);
            }

            OnPropertyChanged( EPropertyChanged.Account );
        }

        /// <summary>
        /// Sends the action and expiry already stored on the loaded message, so the caller sets
        /// message.ScheduledExpiration before calling. No local change or event follows.
        /// </summary>
        public async Task<bool> SetScheduledExpirationAsync( long messageId )
        {
            ConversationMessageResponse message = Messages.FirstOrDefault(m => m.Id == messageId);
            if (message != null && Account != null)
            {
                var response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                        apiClient.Conversations.ConversationByUuid.Messages.MessageById.ScheduledExpiration.Put(
                            ConversationId,
                            message.Id,
                            new Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages
                                .MessageById.ScheduledExpiration.PutRequestParameter()
                            {
                                Action = message.ScheduledExpiration.Action,
                                ExpiresAt = message.ScheduledExpiration.ExpiresAt,
                            }),
                    Account);

                if (response.IsOK)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unrevokes a message.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <returns></returns>
        public async Task<bool> UnRevokeMessageAsync( long messageId )
        {
            // The same lookup and preconditions as RevokeMessageAsync, followed by a forced update
            // and an eConversation event.
            bool isSuccessfull = false;
            ConversationMessageResponse message = Messages.FirstOrDefault( m => m.Id == messageId );
            if ( message != null && Account != null )
            {
                Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.UnRevoke.PostResponse response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                    apiClient.Conversations.ConversationByUuid.Messages.MessageById.UnRevoke.Post( ConversationId,
                        message.Id ), Account);
                isSuccessfull = response.IsOK;

                // If the unrevoke succeeds - not revoked. If it didn't succeed - still revoked
                message.Revoked = !isSuccessfull;

                CertainChange();
                OnPropertyChanged( EPropertyChanged.eConversation );
            }

            return isSuccessfull;
        }

        /// <summary>
        /// Patches a participant's verification only after IsVerificationMethodUpdateValidAsync
        /// passes. The value goes into Password for EVerificationType.Password and into Phonenumber
        /// for Sms. Any other type sends only the access-right id.
        /// </summary>
        public async Task<bool> UpdateVerificationMethodAsync( string participantId,
            EVerificationType verificationType, string accessRightTypeId, string updatedAccessValue,
            bool requiredUserInput )
        {
            var updateSucceeded = false;

            var isVerificationMethodUpdateValid = await IsVerificationMethodUpdateValidAsync( participantId,
                verificationType, accessRightTypeId, updatedAccessValue, requiredUserInput );
            if ( isVerificationMethodUpdateValid )
            {
                VerificationResource.PatchResponse response = await MelvimexCore.Get<IApiService>().Request(
                    apiClient => apiClient.Conversations.ConversationByUuid.Participants.ParticipantUuidVerification
                        .Patch( ConversationId, participantId,
                            new VerificationResource.PatchRequestParameter
                            {
                                AccessRightSetup = new AccessRightSetup
                                {
                                    Id = accessRightTypeId,
                                    Password = ( verificationType == EVerificationType.Password )
                                        ? updatedAccessValue
                                        : null,
                                    Phonenumber = ( verificationType == EVerificationType.Sms )
                                        ? updatedAccessValue
                                        : null
                                }
                            } ), Account);

                updateSucceeded = response.IsOK;
            }

            return updateSucceeded;
        }

        public async Task UserAllowedExternalImagesAsync()
        {
            // The flag is set first because RestoreExternalImageSourcesAsync proxies an image only
            // while it is true.
            ExternalImagesAllowedByUser = true;

            await RestoreExternalImageSourcesAsync();
        }

        /// <summary>
        /// On a failed share request nothing changes here and Access is not created.
        /// RetrieveConversationAsync still marks metadata as received afterwards.
        /// </summary>
        protected virtual async Task InitAccess( string shareId )
        {
            var response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                    apiClient.SharesIn.InShareUuid.Get( shareId ),
                Account);
            if ( response.HasOKContent() )
            {
                Revoked = response.ContentOK.Revoked;
                ShareId = response.ContentOK.Id;

                MetaDataReceived = true;

                await InitializeAccess( response.ContentOK );
            }
        }

        /// <summary>
        /// Replaces Access. Detaching the old handler stops a discarded access from triggering
        /// message loads, and the new handler is attached before Initialize, so a full-access
        /// change raised during it is seen.
        /// </summary>
        protected virtual async Task InitializeAccess( InShareResource.GetOKContent shareContent )
        {
            if ( Access != null )
            {
                Access.PropertyChanged -= Access_PropertyChanged;
            }

            Access = new MelvimexIncomingAccess( this );
            Access.PropertyChanged += Access_PropertyChanged;

            await Access.Initialize( shareContent );
        }

        #endregion

        #region Helpers

        private static string FilterUnicode( string str )
        {
            // Walks every "&#" numeric character reference in the HTML and replaces hex ones, such
            // as "&#x41;", with the character they encode. Markup characters such as '<' are kept as
            // decimal references instead. After an insert the search resumes at i
            // + 1, so it never runs past the start of the next reference.
            for ( int i = str.IndexOf( "&#", StringComparison.OrdinalIgnoreCase );
                  i > -1;
                  i = str.IndexOf( "&#", i + 1 ) )
            {
                // Hex needs at least one character after "&#x". Decimal references such as "&#65;"
                // fail this test and stay as they are.
                bool hex = str.Length > i + 3 && char.ToLower( str[i + 2] ) == 'x';

                if ( hex )
                {
                    // The digits start right after "&#x". Decoding stops at the first non-hex
                    // character, so "&#x41;B" reads only 0x41.
                    int j = i + 2 + ( hex ? 1 : 0 );
                    long value = 0;
                    while ( j < str.Length && IsDigit( str[j], hex ) )
                        value = value * ( hex ? 16 : 10 ) + ToDigit( str[j++], hex );
                    // The semicolon is optional. "&#x41" at the end of the text is consumed just
                    // like "&#x41;".
                    j = j < str.Length && str[j] == ';' ? j + 1 : j;
                    str = str.Remove( i, j - i );
                    var s = string.Empty;
                    // Markup characters are re-encoded as decimal references, so decoded text
                    // cannot create tags. Example: "&#x3C;" gives value 60 and becomes "&#60;".
                    if ( value == '<' || value == '>' || value == '&' || value == '"' || value == '\'' )
                        s = "&#" + value + ";";
                    else if ( value >= 0L && value <= 1114111L && ( value < 55296L || value > 57343L ) )
                        s = char.ConvertFromUtf32( (int)value );
                    str = str.Insert( i, s );
                }
            }

            return str;
        }

        /// <summary>
        /// Decimal digits always count, and the letters a to f in either case count only when hex
        /// is true.
        /// </summary>
        private static bool IsDigit( char ch, bool hex = false )
        {
            return ( ch >= '0' && ch <= '9' ) || ( hex && ( ( ch >= 'a' && ch <= 'f' ) || ( ch >= 'A' && ch <= 'F' ) ) );
        }

        /// <summary>
        /// Converts by character offset: 48 is '0', 97 is 'a' and 65 is 'A'. Example: 'C' gives 67
        /// - 65 + 10 = 12.
        /// </summary>
        private static int ToDigit( char ch, bool hex = false )
        {
            if ( ch >= '0' && ch <= '9' )
                return ch - 48;

            if ( !hex )
                return 0;

            if ( ch >= 'a' && ch <= 'f' )
                return ch - 97 + 10;

            if ( ch >= 'A' && ch <= 'F' )
                return ch - 65 + 10;

            return 0;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Forwards every access change. Once full access is granted, all messages are loaded in
        /// the background.
        /// </summary>
        private void Access_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            OnPropertyChanged( EPropertyChanged.Access, sender, e );

            if ( e.ChangedProperty == EPropertyChanged.eFullAccess && Access.FullAccess )
            {
                RunAndForget(async () =>
                {
                    await GetAllMessagesAsync();
                } );
            }
        }

        /// <summary>
        /// Any account change retries metadata while none has been received, for example after a
        /// login. An AccountId change also looks the account up again for the same email.
        /// </summary>
        private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(EPropertyChanged.Account, sender, e);

            if ( !MetaDataReceived )
            {
                RunAndForget(() =>
                {
                    RetrieveConversation();
                } );
            }

            // update owner if the conversation was added to the wrong account
            if ( e.ChangedProperty == EPropertyChanged.AccountId )
            {
                UpdateOwner( Email );
            }
        }

        #endregion

        /// <summary>
        /// Deduplicates by server id across all messages, so a file attached to two messages is
        /// added once, under the first message seen. Quoted files are passed the outer message and
        /// are keyed by its id.
        /// </summary>
        private void AddFile( FileInResponse fileResponse, ConversationMessageResponse msg )
        {
            if ( !Files.Any( f => f.Value.IdOnServer == fileResponse.Id ) )
            {
                var file = new MelvimexIncomingFile( this, fileResponse, msg.Id );
                file.PropertyChanged += File_PropertyChanged;
                Files.TryAdd( ( file.IdOnServer, msg.Id.ToString() ), file );
            }
        }

        /// <summary>
        /// Deduplicates by name and message index. The download starts before the file is added to
        /// Files, so it is not visible there while StartAutoDownloadAsync is awaited.
        /// </summary>
        private async Task AddFileAsync( Uri uri, long messageIndex, long fileSizeIfExists = 0 )
        {
            string name = MelvimexIncomingFile.GetNameFromUri( uri );
            if ( !Files.Any( f => f.Value.Name == name && f.Value.MessageIndex == messageIndex ) )
            {
                var file = new MelvimexIncomingFile( this, uri, messageIndex, fileSizeIfExists );
                file.PropertyChanged += File_PropertyChanged;
                await file.StartAutoDownloadAsync( false );
                Files.TryAdd( ( file.IdOnServer, messageIndex.ToString() ), file );
            }
        }

        /// <summary>
        /// Prepares a message for display: opened-by data is fetched for the account's own
        /// messages, and files of others' revoked messages are dropped. Files are registered before
        /// the body is rewritten, so FilterInlineAttachmentsAsync can find them by server id.
        /// </summary>
        private async Task AddMessageAsync( ConversationMessageResponse msg )
        {
            if ( Account?.ForEmailAddress( msg.Sender ) == true )
            {
                GetMessageReadBy( msg.Id );
            }

            if ( msg.Revoked )
            {
                if ( !Account.ForEmailAddress( msg.Sender ) )
                {
                    msg.Files.Clear();
                }
            }

            foreach ( FileInResponse f in msg.Files )
            {
                AddFile( f, msg );
            }

            if ( msg.ContentType == "text/html" )
            {
                // Top-level HTML bodies also get Word-style cleanup. Quoted bodies below only have
                // their inline attachments filtered.
                msg.Body = await PreProcessHtmlBody( msg.Body, msg.Id, msg.Files );
            }

            if ( msg.Quote != null )
            {
                foreach ( QuotedConversationMessage msg2 in msg.Quote.Messages )
                {
                    if ( msg2.Revoked )
                    {
                        // A revoked quoted message from someone else loses its body and files. The
                        // account's own revoked messages stay visible to it.
                        if ( Account?.ForEmailAddress( msg2.Participant.Email ) != true )
                        {
                            msg2.Body = null;
                            msg2.Files.Clear();
                        }
                    }

                    foreach ( FileInResponse f in msg2.Files )
                    {
                        AddFile( f, msg );
                    }

                    if ( msg2.ContentType == "text/html" )
                    {
                        msg2.Body = await FilterInlineAttachmentsAsync( msg2.Body, msg2.Id, msg2.Files );
                    }
                }
            }
        }

        /// <summary>
        /// Merges one server message into the loaded list and returns true when anything shown
        /// could have changed. Unknown ids are appended. For known ids, OpenedBy and the expiry are
        /// merged, and the body, files and quote only when the revoked state flips. Otherwise only
        /// quote changes are applied.
        /// </summary>
        private async Task<bool> AddOrUpdateMessageAsync( ConversationMessageResponse message )
        {
            ConversationMessageResponse oldMsg = Messages.FirstOrDefault( m => m.Id == message.Id );
            var changes = false;

            // Runs for both known and new messages, so senders missing from the metadata
            // participant list are added.
            CheckParticipantForMessage( message );
            if ( oldMsg != null )
            {
                // A changed reader count triggers a detailed fetch. The server count is stored
                // now, and GetMessageReadBy may later add one for the sender.
                if ( oldMsg.OpenedBy != message.OpenedBy )
                {
                    GetMessageReadBy( message.Id );
                    oldMsg.OpenedBy = message.OpenedBy;
                    changes = true;
                }

                // Compares only the DateTime part of ExpiresAt. Going from null to a value, or
                // back, counts as a change.
                DateTime? oldMsgExpiresAtDateTime = oldMsg.ScheduledExpiration?.ExpiresAt.DateTime;
                DateTime? messageExpiresAtDateTime = message.ScheduledExpiration?.ExpiresAt.DateTime;
                if ( oldMsgExpiresAtDateTime != messageExpiresAtDateTime)
                {
                    oldMsg.ScheduledExpiration = message.ScheduledExpiration;
                    changes = true;
                }

                if (oldMsg.Revoked != message.Revoked)
                {
                    if (oldMsg.Files == null)
                    {
                        oldMsg.Files = new List<FileInResponse>();
                    }

                    if (message.Files == null)
                    {
                        message.Files = new List<FileInResponse>();
                    }

                    if (message.Revoked)
                    {
                        // On revoke by someone else, the files and the quote are dropped before
                        // the diff, so their entries are removed from Files below.
                        if (Account?.ForEmailAddress(message.Sender) != true)
                        {
                            message.Files.Clear();
                            message.Quote = null;
                        }
                    }

                    // Syncs Files by server id. Example: old files {a, b} and new files {b, c}
                    // remove a and add c, with b untouched.
                    oldMsg.Files.Where(f => !message.Files.Any(x => x.Id == f.Id)).Map(f =>
                    {
                        Files.RemoveItems(x => x.Value.IdOnServer == f.Id);
                    });
                    message.Files.Where(f => !oldMsg.Files.Any(x => x.Id == f.Id)).Map(f =>
                    {
                        AddFile(f, oldMsg);
                    });
                    oldMsg.Files = message.Files;

                    // Only inline-attachment filtering runs here, without the Word-style cleanup
                    // that AddMessageAsync applies.
                    if (message.ContentType == "text/html")
                    {
                        message.Body =
                            await FilterInlineAttachmentsAsync(message.Body, message.Id, message.Files);
                    }


                    oldMsg.Body = message.Body;
                    oldMsg.Revoked = message.Revoked;
                    oldMsg.Deleted = message.Deleted;
                    if (message.Quote != null)
                    {
                        foreach (QuotedConversationMessage newMessage in message.Quote.Messages)
                        {
                            // Quoted messages are matched by id. A quoted message with no old
                            // counterpart gets all of its files added.
                            QuotedConversationMessage oldMessage = oldMsg?.Quote?.Messages?.FirstOrDefault(m => m.Id == newMessage.Id);

                            if (newMessage.Revoked)
                            {
                                if (Account?.ForEmailAddress(newMessage.Participant.Email) != true)
                                {
                                    newMessage.Body = null;
                                    newMessage.Files.Clear();
                                }
                            }

                            if (oldMessage != null)
                            {
                                // No need to keep revoked messages which are no longer available
                                oldMessage.Files
                                    .Where(f => !newMessage.Files.Any(x => x.Id == f.Id))
                                    .Map(f => Files.RemoveItems(r => r.Value.IdOnServer == f.Id));

                                newMessage.Files
                                    .Where(f => !oldMessage.Files.Any(x => x.Id == f.Id))
                                    .Map(f => AddFile(f, oldMsg));

                                oldMessage.Files = newMessage.Files;
                            }
                            else
                            {
                                newMessage.Files.Map(f => AddFile(f, oldMsg));
                            }

                            if (newMessage.ContentType == "text/html")
                            {
                                newMessage.Body =
                                    await FilterInlineAttachmentsAsync(newMessage.Body, newMessage.Id,
                                        newMessage.Files);
                            }
                        }
                    }

                    // Replaces the quote, including with null when revoke dropped it.
                    oldMsg.Quote = message.Quote;

                    changes = true;
                }
                else
                {
                    // When the revoked state is unchanged, the body and top-level files are not
                    // merged. Only the quote is reconciled, and only when the old message had one.
                    if (oldMsg.Quote != null)
                    {
                        if (message.Quote != null)
                        {
                            foreach (QuotedConversationMessage newMessage in message.Quote.Messages)
                            {
                                QuotedConversationMessage oldMessage =
                                    oldMsg?.Quote?.Messages?.FirstOrDefault(m => m.Id == newMessage.Id);

                                if (newMessage.Revoked)
                                {
                                    if (Account?.ForEmailAddress(newMessage.Participant.Email) != true)
                                    {
                                        newMessage.Body = null;
                                        newMessage.Files.Clear();
                                    }
                                }

                                // When a quoted message's revoked state flips, its old files are
                                // removed and its current ones added so the Files entries reflect
                                // the new visibility.
                                if (oldMessage != null && newMessage.Revoked != oldMessage.Revoked)
                                {
                                    oldMessage.Files.Map(f =>
                                        Files.RemoveItems(r => r.Value.IdOnServer == f.Id));
                                    newMessage.Files.Map(f => AddFile(f, oldMsg));
                                    changes = true;
                                }
                                else if (oldMessage == null)
                                {
                                    changes = true;
                                }

                                if (newMessage.ContentType == "text/html")
                                {
                                    newMessage.Body = await FilterInlineAttachmentsAsync(newMessage.Body,
                                        newMessage.Id, newMessage.Files);
                                }
                            }
                        }
                        // A quote that disappeared counts as a change.
                        if (message.Quote == null)
                        {
                            changes = true;
                        }
                        oldMsg.Quote = message.Quote;
                    }
                }
            }
            else
            {
                // New messages are appended in the order UpdateConversation passes them, which is
                // by id within each page.
                _messages.Add( message );
                await AddMessageAsync( message );
                changes = true;
            }

            return changes;
        }

        /// <summary>
        /// The PUT asks whether the key is adoptable and by whom. The POST that adopts it is sent
        /// only when the bound account owns the address that can adopt it.
        /// </summary>
        private async Task AdoptShareKey( string shareToken )
        {
            _adoptRequested = true;

            var response =
                await MelvimexCore.Get<IApiService>().Request(apiClient =>
                        apiClient.Keys.AdoptShareKey.Put( new AdoptShareKeyResource.PutRequestParameter { ShareToken = shareToken } ),
                    Account);
            if ( response.HasOKContent() && response.ContentOK.IsAdoptable )
            {
                if ( Account?.ForEmailAddress(response.ContentOK.CanBeAdoptedBy) == true)
                {
                    await MelvimexCore.Get<IApiService>().Request(apiClient =>
                            apiClient.Keys.AdoptShareKey.Post( new AdoptShareKeyResource.PostRequestParameter { ShareToken = shareToken } ),
                        Account);
                }
            }
        }

        private void CheckParticipantForMessage( ConversationMessageResponse message )
        {
            // Senders are compared canonically. An added participant has only its Email set.
            if ( !_participants.Any( p => p.Email.CanonicalEmailEqual( message.Sender ) ) )
            {
                _participants.Add( new ConversationParticipant { Email = message.Sender } );
            }
        }

        private void File_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Only files set to auto download are forwarded, and they are forwarded under the
            // Access property.
            if ( sender is IMelvimexIncomingFile && ( (IMelvimexIncomingFile)sender ).AutoDownload )
            {
                OnPropertyChanged( EPropertyChanged.Access, sender, e );
            }
        }

        private async Task<string> PreProcessHtmlBody(string messageBody, long messageId,
            IEnumerable<FileInResponse> responseFiles)
        {
            // Attachment filtering runs before the Word-style cleanup, so the cleanup sees the
            // rewritten src values.
            messageBody = await FilterInlineAttachmentsAsync( messageBody, messageId, responseFiles );
            messageBody = HtmlTextUtils.CleanHtmlFromWordStylingSideEffects( messageBody );

            return messageBody;
        }

        /// <summary>
        /// Rewrites every src in the body. A name matching a message file points at that file's
        /// local path. An already cached URL points at its cache path. An allowed external image is
        /// proxied, and any other is swapped for a placeholder. An exception is logged, and the
        /// final clean-up steps still run on the body as modified so far.
        /// </summary>
        private async Task<string> FilterInlineAttachmentsAsync(string messageBody, long messageId,
            IEnumerable<FileInResponse> responseFiles)
        {
            try
            {
                if ( string.IsNullOrWhiteSpace( messageBody ) )
                {
                    return messageBody;
                }

                // Matches are taken from the body as it was at the start. Replace rewrites every
                // occurrence of a matched text, so identical src attributes change together on the
                // first hit.
                MatchCollection matches = Regex.Matches( messageBody, NON_EMPTY_SRC_REGEX, RegexOptions.IgnoreCase );
                foreach ( Match match in matches )
                {
                    string fileSource = match.Groups[2].Value;
                    FileInResponse file = responseFiles.FirstOrDefault(f => f.Name == fileSource);

                    if ( file != null )
                    {
                        IMelvimexIncomingFile incomingFile = await FindFileAsync(file.Id, null, messageId);
                        var incomingFileInternal = incomingFile as MelvimexIncomingFile;

                        if ( incomingFileInternal != null )
                        {
                            incomingFileInternal.SetAutoDownload( true, false );
                            messageBody = messageBody.Replace( match.Value,
                                "src=" + match.Groups[1].Value + incomingFileInternal.AutoDownloadPath +
                                match.Groups[3].Value );
                        }
                    }
                    else
                    {
                        IMelvimexIncomingFile incomingFile = await FindFileAsync(null, fileSource, messageId);
                        var incomingFileInternal = incomingFile as MelvimexIncomingFile;

                        if ( incomingFileInternal != null )
                        {
                            messageBody = messageBody.Replace( match.Value,
                                "src=" + match.Groups[1].Value + incomingFileInternal.AutoDownloadPath +
                                match.Groups[3].Value );
                        }
                        // If we found a file path and the person said they want to view the external image, do so.
                        else if ( ExternalImagesAllowedByUser )
                        {
                            messageBody =
                                await ProxyAndCacheMatchingFileSourceAsync( messageBody, messageId, match, fileSource );
                        }

                        // Else we'll replace the image src attribute to disable image loading.
                        else
                        {
                            var imageSrcReplacementGuid = Guid.NewGuid();
                            messageBody = messageBody.Replace(match.Value,
                                                "src=" + match.Groups[1].Value +
                                                $"{EXTERNALIMAGESOURCE_SRC_PREFIX}{imageSrcReplacementGuid}" +
                                                match.Groups[3].Value);

                            _externalImageSources.Add($"{EXTERNALIMAGESOURCE_SRC_PREFIX}{imageSrcReplacementGuid}", fileSource);

                            ContainsNonCachedExternalImages = true;
                            OnPropertyChanged(EPropertyChanged.eContainsNonCachedExternalImages);
                        }
                    }
                }
            }
            catch ( Exception exception )
            {
                MelvimexCore.Get<ILogger>().LogException( exception, account: Account );
            }

            // The regex escape matches the no-break space character and writes it as the &nbsp;
            // entity.
            messageBody = Regex.Replace( messageBody, "\\u00A0", "&nbsp;" );
            messageBody = FilterUnicode( messageBody );

            return messageBody;
        }

        /// <summary>
        /// A server id takes precedence over a URL. A URL resolves only when its file is already
        /// cached on disk. In that case the file is registered and then read back by URL and
        /// message. A miss yields the Value of a default pair, which is null.
        /// </summary>
        private async Task<IMelvimexIncomingFile> FindFileAsync(string idOnServer, string externalUrl, long messageId)
        {
            if ( string.IsNullOrWhiteSpace( idOnServer ) && string.IsNullOrWhiteSpace( externalUrl ) )
            {
                return null;
            }

            if ( !string.IsNullOrWhiteSpace( idOnServer ) )
            {
                return Files.FirstOrDefault(f => f.Value.IdOnServer == idOnServer).Value;
            }

            if ( !string.IsNullOrWhiteSpace( externalUrl ) )
            {
                // A relative or malformed URL cannot name a cached file, so it yields null.
                if ( !Uri.TryCreate( externalUrl, UriKind.Absolute, out Uri absoluteUri ) )
                {
                    return null;
                }
                // The cache path depends on the account id, so this branch requires a bound
                // account.
                string fileLocation = MelvimexIncomingFile.GetLocalFilePath( Account.AccountId, absoluteUri );
                if ( File.Exists( fileLocation ) )
                {
                    long fileLength = new FileInfo( fileLocation ).Length;
                    Uri.TryCreate(externalUrl, UriKind.RelativeOrAbsolute, out Uri uri);
                    await AddFileAsync( uri, messageId, fileLength );
                    return Files.FirstOrDefault(f => f.Value.ExternalUrl == externalUrl && f.Value.MessageIndex == messageId).Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs on the named "OpenedByQueue" and waits for the request inside the task, with the
        /// general API timeout. The stored count gains one when the sender is missing from the
        /// reader list. Example: two readers listed without the sender give OpenedBy 3.
        /// </summary>
        private void GetMessageReadBy(long messageId)
        {
            _melvimexTaskScheduler.StartTaskOnQueue(
                "OpenedByQueue", () =>
                {
                    try
                    {
                        var response = MelvimexCore.Get<IApiService>().Request(apiClient =>
                                apiClient.Conversations.ConversationByUuid.Messages.MessageById.OpenedBy.Get(ConversationId, messageId),
                            Account).WithTimeout(Common.Resources.GeneralApiTimeout).GetAwaiter().GetResult();

                        if (response.HasOKContent())
                        {
                            lock (_messageOpenData)
                            {
                                ConversationMessageResponse message = Messages.FirstOrDefault(m => m.Id == messageId);
                                if (message != null)
                                {
                                    // the endpoint doesn't include the sender of the message in the list,
                                    // so we need to manually update the OpenedBy label
                                    message.OpenedBy = response.ContentOK.OpenedBy.Count;

                                    if (!response.ContentOK.OpenedBy.Any(o => EmailAddress.IsEqual(o.Email, message.Sender)))
                                    {
                                        message.OpenedBy++;
                                    }
                                }

                                _messageOpenData[messageId] = response.ContentOK;
                            }

                            OnPropertyChanged(EPropertyChanged.OpenedBy);
                        }
                    }
                    catch (Exception exception)
                    {
                        _melvimexLogReporter.LogException(exception, account: Account);
                    }
                });
        }

        /// <summary>
        /// Requires an account, a participant id and an access-right id. A new value is needed only
        /// when user input is required and the type is Password or Sms.
        /// </summary>
        private async Task<bool> IsVerificationMethodUpdateValidAsync( string participantId, EVerificationType verificationType, string accessRightTypeId, string updatedAccessValue, bool requiredUserInput )
        {
            var isValid = Account != null && !string.IsNullOrEmpty(participantId) &&
                          !string.IsNullOrEmpty(accessRightTypeId);

            if ( isValid && requiredUserInput )
            {
                if ( verificationType == EVerificationType.Password
                       || verificationType == EVerificationType.Sms )
                {
                    isValid = !string.IsNullOrEmpty( updatedAccessValue );
                }
            }

            return isValid;
        }

        /// <summary>
        /// Different counts mean a change. With equal counts, each latest participant is looked up
        /// by Uuid and compared on AccessRightType and VerificationProblem. Participants whose Uuid
        /// is not cached are skipped. Example: the same two people with one VerificationProblem
        /// flipped returns true.
        /// </summary>
        private bool ParticipantsChanged( ICollection<ConversationParticipant> latestParticipants )
        {
            var changed = false;
            if ( _participants != null && latestParticipants != null )
            {
                if ( _participants.Count != latestParticipants.Count )
                {
                    changed = true;
                }
                else
                {
                    foreach ( ConversationParticipant participant in latestParticipants )
                    {
                        ConversationParticipant cachedParticipant =
                            _participants.FirstOrDefault(p => p.Uuid == participant.Uuid);
                        if ( cachedParticipant != null )
                        {
                            changed = cachedParticipant.AccessRight.AccessRightType != participant.AccessRight.AccessRightType ||
                                       ( cachedParticipant.AccessRight.VerificationProblem !=
                                        participant.AccessRight.VerificationProblem );
                            if ( changed )
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return changed;
        }

        private async Task<string> ProxyAndCacheMatchingFileSourceAsync(string messageBody, long messageIndex,
            Match match, string fileSource)
        {
            // StartsWith "http" accepts both http and https. Other schemes leave the body
            // unchanged.
            if ( Uri.TryCreate( fileSource, UriKind.RelativeOrAbsolute, out Uri imageUri )
                 && imageUri.Scheme.StartsWith( Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase ) )
            {
                Communication.Api.Resources.Media.ImageResize.PostResponse imageProxyResponse = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                    apiClient.Media.ImageResize.Post(new ImageResizeResource.PostRequestParameter { Source = imageUri.AbsoluteUri } ),
                    Account);

                // A failed proxy request falls back to the original absolute URL.
                var imageSrcProxied = imageProxyResponse.IsOK ? imageProxyResponse.ContentOK.Url : imageUri.AbsoluteUri;

                // The file is registered and its download started. If it is then found through the
                // cache, the src points at the local copy, otherwise at the proxied URL.
                await AddFileAsync(imageUri, messageIndex);

                IMelvimexIncomingFile incomingFile = await FindFileAsync(null, imageUri.AbsoluteUri, messageIndex);
                var incomingFileInternal = incomingFile as MelvimexIncomingFile;
                if (incomingFileInternal != null)
                {
                    messageBody = messageBody.Replace(match.Value,
                        "src=" + match.Groups[1].Value + incomingFileInternal.AutoDownloadPath +
                        match.Groups[3].Value);
                }
                else
                {
                    messageBody = messageBody.Replace(match.Value,
                        "src=" + match.Groups[1].Value + imageSrcProxied +
                        match.Groups[3].Value);
                }
            }

            return messageBody;
        }

        /// <summary>
        /// One poll pass. An update is scheduled when forced, when a stored trigger meets an active
        /// view, or when there is no web socket and IsIndirectActive holds. Only the active
        /// conversation re-arms polling, so an inactive one stops after this pass.
        /// </summary>
        private void RegularUpdate( bool forceUpdate = false )
        {
            if ( !NotLoadFullMessage )
            {
                if ( (PollTriggerReceived && IsActive) || forceUpdate
                     || ( !MelvimexCore.Get<IMelvimexWebSocket>().HasWebSocket && IsIndirectActive() ) )
                {
                    PollTriggerReceived = false;

                    ScheduleConversationUpdate();
                }

                // Only start polling if messages are open
                if ( IsActive )
                {
                    StartRegularUpdate();
                }
            }
        }

        /// <summary>
        /// The same throttle as RetrieveConversation, with its own queue flag but the same
        /// _lastUpdate. A recent metadata run can therefore delay an update by up to ten seconds.
        /// </summary>
        private void ScheduleConversationUpdate()
        {
            lock(_decideLock)
            {
                TimeSpan updateTimespan = TimeSpan.FromSeconds(UPDATE_CONVERSATION_INTERVAL);
                _ = _lastUpdate;
                var updateIntervalElapsed = DateTime.Now - updateTimespan > _lastUpdate;

                MelvimexCore.Get<ILogger>().LogMessage(string.Format("Update interval has elapsed: {0} for conversation with id: {1}. Last update at: {2}, _conversationInQueueToUpdateUpdateConv: {3}", updateIntervalElapsed, ConversationId, _lastUpdate, _conversationInQueueToUpdateUpdateConv), ELogLevel.Info);

                if (updateIntervalElapsed || !_conversationInQueueToUpdateUpdateConv)
                {
                    TimeSpan delay = updateIntervalElapsed && !_conversationInQueueToUpdateUpdateConv ? TimeSpan.FromSeconds(0) : updateTimespan;
                    _conversationInQueueToUpdateUpdateConv = delay == updateTimespan;

                    MelvimexCore.Get<ILogger>().LogMessage($"delay {delay}", ELogLevel.Info);
                    TimerUtils.DelayedStart(delay, async () =>
                    {
                        _lastUpdate = DateTime.Now;
                        if (delay == updateTimespan)
                        {
                            _conversationInQueueToUpdateUpdateConv = false;
                        }
                        await UpdateConversation();
                    });
                }
            }
        }

        /// <summary>
        /// Looks each message's placeholders up in _externalImageSources and proxies the original
        /// URL while external images are allowed. Unknown keys are logged and skipped. The event
        /// fires even when nothing changed.
        /// </summary>
        private async Task RestoreExternalImageSourcesAsync()
        {
            foreach ( ConversationMessageResponse message in Messages )
            {
                MatchCollection externalImageSourceMatches =
                    Regex.Matches( message.Body, EXTERNALIMAGESOURCE_SRC_REGEX, RegexOptions.IgnoreCase );
                foreach ( Match match in externalImageSourceMatches )
                {
                    // Try to restore the original image src value from the dictionary of backed-up image src values.
                    if ( !_externalImageSources.ContainsKey( match.Groups[2].Value ) )
                    {
                        MelvimexCore.Get<ILogger>().LogMessage("Did not find backed-up image source url for key: " +
                                                       match.Groups[2].Value + " in _externalImageSources dictionary.",
                            Common.Types.ELogLevel.Warning);

                        continue;
                    }

                    var fileSource = _externalImageSources[match.Groups[2].Value];

                    if ( ExternalImagesAllowedByUser )
                    {
                        message.Body =
                            await ProxyAndCacheMatchingFileSourceAsync( message.Body, message.Id, match, fileSource );
                    }
                }
            }

            OnPropertyChanged( EPropertyChanged.eContainsNonCachedExternalImages );
        }

        /// <summary>
        /// Schedules RegularUpdate on the poll scheduler under this ConversationId, either at once
        /// or after MessagePollPeriod.
        /// </summary>
        private void StartRegularUpdate( bool startSoon = false, int priority = 0 )
        {
            _melvimexTaskScheduler.StartTaskOnPollScheduler( () => RegularUpdate(),
                startSoon ? TimeSpan.Zero : Common.Resources.MessagePollPeriod, priority, ConversationId );
        }

        /// <summary>
        /// Refreshes metadata, then pages messages and merges them. Paging stops after the first
        /// block that brings a change. Example: with 250 messages and a change in block 0, blocks
        /// 100 to 249 wait for the next update. Exceptions are logged and return false.
        /// </summary>
        private async Task<bool> UpdateConversation()
        {
            var changed = false;

            try
            {
                if ( Access == null )
                {
                    return changed;
                }

                ConversationResource.GetResponse response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                        apiClient.Conversations.ConversationByUuid.Get( ConversationId ),
                    Account);
                if ( response.HasOKContent() )
                {
                    MessageCounter = response.ContentOK.Counters.Messages;
                    // The change check runs before the list is replaced, because it compares
                    // against the cached participants.
                    changed = ParticipantsChanged( response.ContentOK.Participants ) || changed;
                    _participants.Clear();
                    _participants.AddRange( response.ContentOK.Participants );

                    for ( var i = 0; i < MessageCounter; i += MAX_MESSAGES_PER_BLOCK )
                    {
                        int iFrom = i;

                        int iTo = Math.Min( i + MAX_MESSAGES_PER_BLOCK, (int)MessageCounter );

                        MessagesResource.GetResponse r = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                                apiClient.Conversations.ConversationByUuid.Messages.Get( ConversationId, null, null, iFrom,
                                    iTo - iFrom, Access.AccessGrant ),
                            Account);

                        if ( r.HasOKContent() )
                        {
                            // Events count as changed only when their count differs.
                            if ( r.ContentOK.Events.Count != Events.Count() )
                            {
                                Events = r.ContentOK.Events;
                                changed = true;
                            }

                            foreach ( ConversationMessageResponse message in r.ContentOK.Items.OrderBy( m => m.Id ) )
                            {
                                // changed = true if the message didn't exist and was added
                                // or if the message was updated
                                bool messageAddedOrUpdated = await AddOrUpdateMessageAsync( message );

                                changed = messageAddedOrUpdated || changed;
                            }
                        }
                        else if ( r.StatusCode == HttpStatusCode.Forbidden )
                        {
                            await Access.Reset();
                        }

                        // if there has been a change, we are done
                        if ( changed )
                        {
                            break;
                        }
                    }

                    if ( changed )
                    {
                        OnPropertyChanged( EPropertyChanged.eConversationUpdate );
                    }

                    // Set even when nothing changed, since a successful metadata response means
                    // the data is current.
                    AllDataReceived = true;

                    return changed;
                }
            }
            catch ( Exception exception )
            {
                _melvimexLogReporter.LogException( exception, account: Account );
            }

            return changed;
        }
    }
}
