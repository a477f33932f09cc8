/*
 * View-model wrappers for one conversation message in the WPF client. They expose recipient open,
 * bounce and quote state, revoke and delete flags, sender and delegate details, expiration
 * settings, an HTML body prepared for rendering, and whether the message is included in a forward.
 * Each wrapper derives from NotifyImpl, takes a Dispatcher, and raises property-change
 * notifications when a settable value changes. Participant wrappers are built by matching e-mail
 * addresses against the conversation's participants, with a fallback participant when there is no
 * match. ForwardMessageWrapper keeps its flag in step with the conversation's QuotedMessageIds
 * list in both directions.
 */
using Polly;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Melvimex.Accounts;
using Melvimex.Analytics;
using Melvimex.Common.Model;
using Melvimex.Communication;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Conversations;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById;
using Melvimex.Core.Organization.Model;
using Melvimex.Core.Time;
using Melvimex.Core.Time.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Dialogs;
using Melvimex.Localization.Provider;
using Melvimex.Messages;

namespace Melvimex.Internal.WPF.Wrappers {
  /// <summary>
  /// Turns the per-message open data held on the conversation into bindable participant collections
  /// and tooltip text; the detailed data is only used when isOwner is true.
  /// </summary>
  public class MessageWrapperRecipientInformation : NotifyImpl {
    private readonly bool _isOwner;

    public bool IsOpenedByAll {
      get {
        // True only when the server's OpenedBy count equals the number of conversation
        // participants, for example 3 of 3.
        return Message.OpenedBy == ((IEnumerable<ConversationParticipant>)ZivMessage.Conversation.Participants).Count();
      }
    }

    public bool IsOpenedByAny {
      get {
        // With an OpenedBy count of 0 or 1, the result is true only for a single-participant
        // conversation; for example, a count of 1 with 3 participants gives false. Any count of 2
        // or more gives true.
        if ((Message.OpenedBy <= 1L))
          return ((IEnumerable<ConversationParticipant>)ZivMessage.Conversation.Participants).Count() == 1;

        return true;
      }
    }

    public ConversationMessageResponse Message { get; }

    public string OpenedByDetails {
      get {
        // Builds a two-part tooltip with localized headers and one tab-indented line per
        // participant. A section is left out when its list is empty, and the result is an empty
        // string when not owner or when no open data exists for this message id.
        if (_isOwner && ZivMessage.Conversation.MessageOpenData.ContainsKey(Message.Id)) {
          var Data = ZivMessage.Conversation.MessageOpenData[Message.Id];

          // Shows the full name, falling back to the e-mail address when the name is blank.
          string FormatParticipant(Participant x) => string.IsNullOrWhiteSpace(x.FullName) ? x.Email : x.FullName;
          var OpenedByString = string.Join("\r\n\t", Data.OpenedBy.Select(FormatParticipant));
          var NotYetOpenedByString = string.Join("\r\n\t", Data.NotYetOpenedBy.Select(FormatParticipant));

          return (OpenedByString.Length > 0 ? $"{ResourceProvider.GetString("melvimexParticipantsSomeOpened_Tooltip")}\r\n\t{OpenedByString}\r\n" : "") +
                 (NotYetOpenedByString.Length > 0 ? $"{ResourceProvider.GetString("melvimexParticipantsSomeNotOpened_Tooltip")}\r\n\t{NotYetOpenedByString}" : "");
        }

        return string.Empty;
      }
    }

    public IMelvimexIncomingMessage ZivMessage { get; }

    public ObservableCollection<ParticipantWrapper> BCCRecipients { get; } = new ObservableCollection<ParticipantWrapper>();

    public ObservableCollection<ParticipantWrapper> ParticipantsHardBouncedBy { get; } = new ObservableCollection<ParticipantWrapper>();

    public ObservableCollection<ParticipantWrapper> ParticipantsNotYetOpenedBy { get; } = new ObservableCollection<ParticipantWrapper>();

    public ObservableCollection<ParticipantWrapper> ParticipantsOpenedBy { get; } = new ObservableCollection<ParticipantWrapper>();

    public ObservableCollection<ParticipantWrapper> ParticipantsQuotedBy { get; } = new ObservableCollection<ParticipantWrapper>();

    public ObservableCollection<ParticipantWrapper> ParticipantsSoftBouncedBy { get; } = new ObservableCollection<ParticipantWrapper>();

    public MessageWrapperRecipientInformation(Dispatcher dispatcher, ConversationMessageResponse messageResponse, IMelvimexIncomingMessage melvimexIncomingMessage, bool isOwner)
      : base(dispatcher) {
      Message = messageResponse;
      ZivMessage = melvimexIncomingMessage;
      _isOwner = isOwner;
      // Fills the collections once at construction; callers invoke UpdateOpenedBy again after the
      // conversation's open data changes.
      UpdateOpenedBy();
    }

    /// <summary>
    ///   Is only done if the sender of the message is the current owner.
    /// </summary>
    public void UpdateOpenedBy() {
      // All six collections are cleared first so that repeated calls rebuild them without leaving
      // duplicates; when the owner check fails they simply stay empty.
      ParticipantsOpenedBy.Clear();
      BCCRecipients.Clear();
      ParticipantsHardBouncedBy.Clear();
      ParticipantsSoftBouncedBy.Clear();
      ParticipantsNotYetOpenedBy.Clear();
      ParticipantsQuotedBy.Clear();

      if (_isOwner && ZivMessage.Conversation.MessageOpenData.ContainsKey(Message.Id)) {
        // Each list below skips participants whose address ForEmailAddress matches on the current
        // account, and each list is null-checked on its own. QuotedBy is the one list that is not
        // filtered this way.
        var melvimexAccount = ZivMessage.Account;

        if (ZivMessage.Conversation.MessageOpenData[Message.Id].OpenedBy != null)
          ZivMessage.Conversation.MessageOpenData[Message.Id].OpenedBy
            .Where(p => !melvimexAccount.ForEmailAddress(p.Email)).Select(GetParticipantWrapper)
            .Map(ParticipantsOpenedBy.Add);

        if (ZivMessage.Conversation.MessageOpenData[Message.Id].BccRecipients != null)
          ZivMessage.Conversation.MessageOpenData[Message.Id].BccRecipients
            .Where(p => !melvimexAccount.ForEmailAddress(p.Email)).Select(GetParticipantWrapper)
            .Map(BCCRecipients.Add);

        if (ZivMessage.Conversation.MessageOpenData[Message.Id].NotYetOpenedBy != null)
          ZivMessage.Conversation.MessageOpenData[Message.Id].NotYetOpenedBy
            .Where(p => !melvimexAccount.ForEmailAddress(p.Email)).Select(GetParticipantWrapper)
            .Map(ParticipantsNotYetOpenedBy.Add);

        if (ZivMessage.Conversation.MessageOpenData[Message.Id].HardBouncedBy != null)
          ZivMessage.Conversation.MessageOpenData[Message.Id].HardBouncedBy
            .Where(p => !melvimexAccount.ForEmailAddress(p.Email)).Select(GetParticipantWrapper)
            .Map(ParticipantsHardBouncedBy.Add);

        if (ZivMessage.Conversation.MessageOpenData[Message.Id].SoftBouncedBy != null)
          ZivMessage.Conversation.MessageOpenData[Message.Id].SoftBouncedBy
            .Where(p => !melvimexAccount.ForEmailAddress(p.Email)).Select(GetParticipantWrapper)
            .Map(ParticipantsSoftBouncedBy.Add);

        if (ZivMessage.Conversation.MessageOpenData[Message.Id].QuotedBy != null)
          ZivMessage.Conversation.MessageOpenData[Message.Id].QuotedBy
            .Select(GetParticipantWrapper).Map(ParticipantsQuotedBy.Add);
      }

      // Both flags are computed from Message, so they are re-announced here for bindings that
      // refresh alongside the collections.
      OnPropertyChanged("IsOpenedByAny");
      OnPropertyChanged("IsOpenedByAll");
    }

    /// <summary>
    /// Prefers the conversation's own participant entry with the same e-mail and wraps the first
    /// match. If none matches, it wraps an active participant copied from the open-data entry.
    /// </summary>
    private ParticipantWrapper GetParticipantWrapper(Participant participant) {
      return ZivMessage.Conversation.Participants
        .Where(p => p.Email == participant.Email)
        .Select(p => new ParticipantWrapper(p, ZivMessage.Account, _dispatcher))
        .FirstOrDefault() ?? new ParticipantWrapper(new ConversationParticipant {
        Active = true,
        Email = participant.Email,
        FullName = participant.FullName,
        Picture = participant.Picture,
        Uuid = participant.Uuid
      }, ZivMessage.Account, _dispatcher);
    }

    /// <summary>
    /// Resolves the wrapper through the Participant overload, then stores the quote count on it.
    /// </summary>
    private ParticipantWrapper GetParticipantWrapper(ParticipantQuotes participant) {
      var wrapper = GetParticipantWrapper(participant.Participant);
      wrapper.QuoteCount = participant.Count;
      return wrapper;
    }
  }

  /// <summary>
  /// Exposes revoke and delete state read directly from Message on each get. The 'by me' and 'by
  /// other' variants differ only by the isOwner flag, so when a flag is set exactly one of each
  /// pair is true.
  /// </summary>
  public class MessageWrapperRevokeDeleteStatus : NotifyImpl {
    private readonly bool _isOwner;

    public bool IsDeleted {
      get {
        return Message.Deleted;
      }
    }

    public bool IsDeletedByMe {
      get {
        return _isOwner && IsDeleted;
      }
    }

    public bool IsDeletedByOther {
      get {
        return !_isOwner && IsDeleted;
      }
    }

    public bool IsRevoked {
      get {
        return Message.Revoked;
      }
    }

    public bool IsRevokedByMe {
      get {
        return IsRevoked && _isOwner;
      }
    }

    public bool IsRevokedByOther {
      get {
        return IsRevoked && !_isOwner;
      }
    }

    public ConversationMessageResponse Message { get; }

    public MessageWrapperRevokeDeleteStatus(Dispatcher dispatcher, ConversationMessageResponse message, bool isOwner) : base(dispatcher) {
      Message = message;
      _isOwner = isOwner;
    }
  }

  public class MessageWrapperSenderInformation : NotifyImpl {
    /// <summary>
    /// True only when a delegate object exists and its e-mail is not blank; a delegate with only a
    /// name gives false.
    /// </summary>
    public bool IsSentByDelegate {
      get {
        if (Message.SentByDelegate != null)
          return !string.IsNullOrWhiteSpace(Message.SentByDelegate.Email);

        return false;
      }
    }

    public ConversationMessageResponse Message { get; }

    public ParticipantWrapper Sender { get; }

    public string SentByDelegateName {
      get {
        // Prefers the delegate's full name and falls back to its e-mail; with no delegate the
        // result is an empty string.
        if (Message.SentByDelegate != null)
          return string.IsNullOrWhiteSpace(Message.SentByDelegate.FullName) ? Message.SentByDelegate.Email : Message.SentByDelegate.FullName;

        return string.Empty;
      }
    }

    public MessageWrapperSenderInformation(Dispatcher dispatcher, ConversationMessageResponse message, IMelvimexIncomingMessage zivMessage) : base(dispatcher) {
      Message = message;
      // Matches the sender address against the conversation participants. If none matches, it
      // wraps an inactive participant that carries only the e-mail.
      Sender = zivMessage.Conversation.Participants.Where(p => p.Email == message.Sender).Select(p => new ParticipantWrapper(p, zivMessage.Account, dispatcher))
        .FirstOrDefault() ?? new ParticipantWrapper(new ConversationParticipant {
          Active = false,
          Email = message.Sender
        }, zivMessage.Account, dispatcher);
    }
  }

  /// <summary>
  /// Holds an expiration duration as a unit (TimeConstruct) and an amount (TimeValue), and derives
  /// ExpirationDate from the two. Defaults come from the account's admin expiration policy when one
  /// is present.
  /// </summary>
  public class MessageWrapperMelvimexExpirationCore : NotifyImpl {
    private bool _expirationSetCorrectly;

    /// <summary>
    /// Defaults to days with no amount until a policy or the user supplies one.
    /// </summary>
    private TimeConstructType? _timeConstruct = TimeConstructType.Day;

    private double? _timeValue;

    public ExpirationMethod? EExpirMethod { get; set; }

    public DateTimeOffset ExpirationDate {
      get {
        // Computed on every read from the current amount and unit, so both setters also announce
        // ExpirationDate.
        return ETimeConstructHelper.ToDateOffset(TimeValue, TimeConstruct).Value;
      }
    }

    public bool ExpirationSetCorrectly {
      get {
        return _expirationSetCorrectly;
      }
      set {
        if (_expirationSetCorrectly != value) {
          _expirationSetCorrectly = value;
          OnPropertyChanged(nameof(ExpirationSetCorrectly));
        }
      }
    }

    public TimeConstructType? TimeConstruct {
      get {
        return _timeConstruct;
      }
      set {
        if (_timeConstruct != value) {
          _timeConstruct = value;
          OnPropertyChanged(nameof(TimeConstruct));
          OnPropertyChanged(nameof(ExpirationDate));
        }
      }
    }

    public double? TimeValue {
      get {
        return _timeValue;
      }
      set {
        if (_timeValue != value) {
          _timeValue = value;
          OnPropertyChanged(nameof(TimeValue));
          OnPropertyChanged(nameof(ExpirationDate));
          // Valid only for a positive amount: 2.5 gives true, while 0, negative values and null
          // give false.
          ExpirationSetCorrectly = value > 0.0;
        }
      }
    }

    /// <summary>
    ///   Initialize the current instance of the <see cref="MessageWrapperMelvimexExpirationCore" /> class.
    /// </summary>
    /// <param name="dispatcher">
    ///   The specified <see cref="Dispatcher" /> that is needed for creating instances of wrappers.
    /// </param>
    /// <param name="zivMessage">
    ///   The specified <see cref="IMelvimexIncomingMessage" /> object that contains the admin policy
    ///   <see cref="AdminPolicy.AdminPolicyRevokeDelete" />.
    /// </param>
    public MessageWrapperMelvimexExpirationCore(Dispatcher dispatcher, IMelvimexIncomingMessage zivMessage) : base(dispatcher) {
      // Initialize is started but not awaited, so the policy defaults arrive after construction.
      // They are applied through the setters so that bound views are notified.
      Initialize(zivMessage);
    }

    private async Task Initialize(IMelvimexIncomingMessage zivMessage) {
      // Runs only when the account, its revoke/delete policy and the expiration policy are all
      // present; otherwise the defaults stay in place.
      if (await zivMessage.Account?.AdminPolicyRevokeDelete?.AdminPolicyExpiration is { } adminPolicyExpiration) {
        TimeConstruct = adminPolicyExpiration.DefaultDuration?.GetCorrectTimeConstruct();
        TimeValue = adminPolicyExpiration.DefaultDuration?.GetCorrectTimeValue();
        EExpirMethod = adminPolicyExpiration.DefaultAction;
      }
    }
  }

  /// <summary>
  /// Wraps a message body for an HTML renderer. It can also expose the body as tooltip text,
  /// depending on a check of environment variables whose result is shared by all instances.
  /// </summary>
  public class ScrollableWrapper : NotifyImpl {
    private string _body;

    private bool _bodyNotWrapped;

    /// <summary>
    /// Null until the first check, then true or false for the rest of the process. Once it is
    /// false, later instances skip the check entirely.
    /// </summary>
    private static bool? _isHtmlRendererToolTipTextEnabled;

    /// <summary>
    /// The first variable that passed the check; later checks re-validate only this pair instead of
    /// scanning again.
    /// </summary>
    private static KeyValuePair<string, string> _toolTipEnvironmentVariable;

    public string Body {
      get {
        return _body;
      }
      set {
        if (value != _body) {
          _body = value;
          OnPropertyChanged("Body");
        }
      }
    }

    public bool BodyNotWrapped {
      get {
        return _bodyNotWrapped;
      }
      set {
        if (value != _bodyNotWrapped) {
          _bodyNotWrapped = value;
          OnPropertyChanged("BodyNotWrapped");
        }
      }
    }

    public string ToolTipText { get; private set; }

    public ScrollableWrapper(Dispatcher dispatcher, string body) : base(dispatcher) {
      // Assigns the field directly, so no change notification is raised during construction.
      _body = ModifyBodyForHtmlRenderer(body);
      SetToolTipText();
    }

    private string ModifyBodyForHtmlRenderer(string mailBody) {
      // A null body passes through unchanged.
      if (mailBody == null)
        return mailBody;

      // Collapsed table borders and zero paragraph spacing inside tables are injected right after
      // a '<head>' or '<HEAD>' tag; other spellings of the tag are left untouched.
      const string addons = "<style>table { border-collapse: collapse; border-spacing: 0; } table p { padding: 0; margin: 0; } </style>";
      mailBody = mailBody.Replace("<head>", "<head>" + addons)
                         .Replace("<HEAD>", "<HEAD>" + addons);
      var regex = new Regex(@"(?<!min|max)(height|width):\s*((\d+(\.\d+)?)|(\.\d+))(cm|in|mm|pc|pt|px|%|q|vw|vh|vmin|vmax|em|ex|ch|rem)");
      // Pins each matched size on both bounds, for example 'width: 100px' becomes 'min-width:
      // 100px; max-width: 100px'.
      return regex.Replace(mailBody, match => "min-" + match.Value + "; max-" + match.Value);
    }

    private void SetToolTipText() {
      try {
        // Cleared first so that every early return or exception leaves no tooltip.
        ToolTipText = null;

        if (_isHtmlRendererToolTipTextEnabled is false)
          return;

        if (string.IsNullOrWhiteSpace(Body))
          return;

        // The first call scans every environment variable until one passes. Later calls re-check
        // the cached pair, so once its timestamp is more than five minutes old the result turns
        // false and stays false.
        _isHtmlRendererToolTipTextEnabled = _isHtmlRendererToolTipTextEnabled.HasValue
          ? IsEnvironmentVariableValid(_toolTipEnvironmentVariable)
          : Environment.GetEnvironmentVariables().Cast<DictionaryEntry>()
            .Select(dictionaryEntry => new KeyValuePair<string, string>(dictionaryEntry.Key.ToString(), dictionaryEntry.Value.ToString()))
            .Any(IsEnvironmentVariableValid);

        if (_isHtmlRendererToolTipTextEnabled is true)
          ToolTipText = _body;
      } catch {
        ToolTipText = null;
      }
    }

    /// <summary>
    /// Key and value must each be exactly 94 characters (36 + 1 + 20 + 1 + 36). Each splits into a
    /// GUID, a timestamp and a GUID, and all four GUIDs must parse. The two timestamps must be
    /// equal and no more than five minutes older than the current UTC time.
    /// </summary>
    private bool IsEnvironmentVariableValid(KeyValuePair<string, string> environmentVariable) {
      const int guidLength = 36;
      const int dateTimeOffsetLength = 20;
      const int splitterLength = 1;
      const int expectedValueLength = guidLength + splitterLength + dateTimeOffsetLength + splitterLength + guidLength;
      const int maxJsonValidityMinutes = 5;

      var keyPart = SplitValue(environmentVariable.Key);
      var valuePart = SplitValue(environmentVariable.Value);

      var isValid = keyPart.Length != 0 && valuePart.Length != 0
                                        && Guid.TryParse(keyPart[0], out _) && Guid.TryParse(keyPart[2], out _) && Guid.TryParse(valuePart[0], out _) && Guid.TryParse(valuePart[2], out _)
                                        && DateTimeOffset.TryParse(keyPart[1], out var dateTimeOffsetKey) && DateTimeOffset.TryParse(valuePart[1], out var dateTimeOffsetValue)
                                        && dateTimeOffsetKey == dateTimeOffsetValue
                                        && DateTimeOffset.UtcNow - dateTimeOffsetKey <= TimeSpan.FromMinutes(maxJsonValidityMinutes);

      // Only the first scan can cache the pair, because after that the shared flag is no longer
      // null.
      if (isValid && _isHtmlRendererToolTipTextEnabled is null)
        _toolTipEnvironmentVariable = environmentVariable;

      return isValid;

      string[] SplitValue(string value) {
        // The single length test also guarantees that every Substring below stays in range.
        if (string.IsNullOrWhiteSpace(value) || value.Length != expectedValueLength)
          return Array.Empty<string>();

        return new[] {
          value.Substring(0, guidLength),
          value.Substring(guidLength + splitterLength, dateTimeOffsetLength),
          value.Substring(guidLength + splitterLength + dateTimeOffsetLength + splitterLength, guidLength)
        };
      }
    }
  }

  /// <summary>
  /// Adds forward-specific state to MessageWrapper: whether this message is quoted in the forward
  /// draft, and whether quoted content shows as text or as draft.
  /// </summary>
  internal class ForwardMessageWrapper : MessageWrapper {
    private bool _isForward;

    private bool _isIncludedInForward;

    private IMelvimexMessageConversation _zivMessageConversation;

    public bool IsForward {
      get {
        return _isForward;
      }

      // Raises no change notification; it only re-applies quote visibility when there is at least
      // one quoted message.
      set {
        _isForward = value;
        if (QuoteInformation.HasQuote && QuoteInformation.QuotedMessages != null && QuoteInformation.QuotedMessages.Count > 0)
          UpdateVisibilityOfQuote();
      }
    }

    public bool IsIncludedInForward {
      get {
        return _isIncludedInForward;
      }
      set {
        if (_isIncludedInForward != value) {
          _isIncludedInForward = value;
          OnPropertyChanged(nameof(IsIncludedInForward));
          // Writing this flag pushes the change into the conversation's QuotedMessageIds.
          UpdateMessageIds();
        }
      }
    }

    public IMelvimexMessageConversation ZivMessageConversation {
      get {
        return _zivMessageConversation;
      }
      set {
        _zivMessageConversation = value;
      }
    }

    public ForwardMessageWrapper(Dispatcher dispatcher, ConversationMessageResponse message, IMelvimexIncomingMessage zivIncMessage, IMelvimexMessageOutlookEmail zivMessage) : base(dispatcher, message, zivIncMessage) {
      _zivMessageConversation = zivMessage.Conversation;
      // Listens for QuotedMessageIds changes made elsewhere, then takes the initial state from the
      // list.
      _zivMessageConversation.PropertyChanged += MessageConversation_PropertyChanged;
      SetupWhetherIncludedInForward();
    }

    private void MessageConversation_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Re-syncs only when the list and the flag disagree. After this wrapper's own update they
      // agree, so the change it triggered does not loop back into UpdateMessageIds.
      if (e.ChangedProperty == EPropertyChanged.QuotedMessageIds && (ZivMessageConversation.QuotedMessageIds.Contains(Message.Id)) != IsIncludedInForward)
        SetupWhetherIncludedInForward();
    }

    private void SetupWhetherIncludedInForward() {
      IsIncludedInForward = ZivMessageConversation.QuotedMessageIds.Contains(Message.Id);
    }

    /// <summary>
    /// Copies the list, adds or removes this message id, and assigns the copy back. A new list is
    /// assigned even when its contents did not change.
    /// </summary>
    private void UpdateMessageIds() {
      List<long> newList = new List<long>(ZivMessageConversation.QuotedMessageIds);
      if (IsIncludedInForward && !newList.Contains(Message.Id))
        newList.Add(Message.Id);
      else if (!IsIncludedInForward && newList.Contains(Message.Id))
        newList.Remove(Message.Id);
      ZivMessageConversation.QuotedMessageIds = newList;
    }

    private void UpdateVisibilityOfQuote() {
      // Only the first quoted message is checked for BCC: if it is BCC, or this is not a forward,
      // every quoted message shows as draft; otherwise every one shows as text.
      if (!IsForward || QuoteInformation.QuotedMessages[0].IsBCCMessage) {
        foreach (MelvimexQuotedMessageWrapper quotedMessage in QuoteInformation.QuotedMessages)
          quotedMessage.ShowTextInsteadOfDraft = false;
      } else {
        foreach (MelvimexQuotedMessageWrapper quotedMessage in QuoteInformation.QuotedMessages)
          quotedMessage.ShowTextInsteadOfDraft = true;
      }
    }
  }
}
