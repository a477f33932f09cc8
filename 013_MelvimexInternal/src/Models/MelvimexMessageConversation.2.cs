/*
 * Models the conversation side of an outgoing mail item: the incoming message it replies to or
 * quotes, which earlier messages are quoted, the subject and the server-side draft id. It turns
 * the owning message's bodies, files, recipients, expiration and quote state into API request
 * objects, either a standalone draft or a conversation draft. CleanupEnvelopeAsync can delete the
 * server draft. Changing the subject or the quoted ids makes the owning message revalidate its
 * envelope. ApplyPreferences restores this state from saved preferences and may block the calling
 * thread while it waits for conversation data, and FillPreferences writes the state back.
 */
using Melvimex.Common.Types;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize;
using Melvimex.Communication.Api.Resources.Drafts.DraftByUuid;
using Melvimex.Conversations;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Message.Provider.Contracts;
using Melvimex.Core.Time.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Messages;
using Melvimex.Preferences;
using Melvimex.Recipients;
using ApiClient = Melvimex.Communication.Api.ApiClient;
using MetadataRequestParameter = Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata.PostRequestParameter;
using Recipient = Melvimex.Communication.Api.Models.Recipient;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models
{
  public class MelvimexMessageConversation : MelvimexBase, IMelvimexMessageConversation
  {
    private readonly IMelvimexMessageOutlookEmail _message;
    private IMelvimexIncomingMessage _incomingMessage;
    private IEnumerable<long> _quotedMessageIds;
    private string _subject;

    /// <summary>
    /// Returns an empty string rather than null when there is no incoming message or it has no
    /// access data, so request fields built from it get an empty grant.
    /// </summary>
    public string IncomingDownloadGrant
    {
      get
      {
        if ( _incomingMessage != null && _incomingMessage.Access != null )
        {
          return _incomingMessage.Access.AccessGrant;
        }
        return String.Empty;
      }
    }

    public bool IncomingFullAccess
    {
      get
      {
        return _incomingMessage != null && _incomingMessage.Access != null && _incomingMessage.Access.FullAccess;
      }
    }

    public IMelvimexIncomingMessage IncomingMessage
    {
      get => _incomingMessage;
      set
      {
        // Setting the same instance again does nothing. Otherwise the old incoming message drops
        // this mail item as an owner before the new one adds it, so each incoming message knows
        // which outgoing messages reference it.
        if ( _incomingMessage != value )
        {
          if ( _incomingMessage != null )
          {
            _incomingMessage.RemoveOwner( _message );
          }

          _incomingMessage = value;
          if ( _incomingMessage != null )
          {
            _incomingMessage.AddOwner( _message );
          }
        }
      }
    }

    public bool IsForwardAll { get; set; }
    public bool IsForwardAllOriginalValue { get; set; }
    public bool IsForwardSingle { get; set; }
    public bool IsForwardSingleOriginalValue { get; set; }
    public bool IsQuote { get; set; }
    public bool IsReply { get; set; }
    public bool IsReplyAllOriginalValue { get; set; }
    public bool IsReplyToSenderOriginalValue { get; set; }
    public string OnServerID { get; set; }

    public IEnumerable<long> QuotedMessageIds
    {
      get => _quotedMessageIds;
      set
      {
        // The list is replaced whenever the old or the new value is null, even null to null.
        // Otherwise it is replaced only when the contents or their order differ: [1,2] to [2,1]
        // counts as a change, because SequenceEqual compares order. Each change revalidates the
        // envelope and asks for the forward-all checkbox to be reloaded.
        if ( _quotedMessageIds == null || value == null || !_quotedMessageIds.SequenceEqual( value ) )
        {
          _quotedMessageIds = value;
          _message.Validation.RevalidateEnvelope();
          OnPropertyChanged( EPropertyChanged.ReloadForwardAllCheckbox );
        }
      }
    }

    public IMelvimexIncomingIdentifier ReplyId { get; set; }

    public long TotalNumberOfMessagesInConversation
    {
      get
      {
        // Counts the distinct ids across the conversation's messages and the quoted ids. For
        // example, conversation ids 1, 2, 3 and quoted ids 3, 4 give 4. If the incoming message,
        // its conversation or its message list is null, the chain yields null and the result is 0,
        // even when quoted ids exist.
        var total = IncomingMessage?.Conversation?.Messages?.Select( x => x.Id ).Concat( QuotedMessageIds ?? Enumerable.Empty<long>() ).Distinct().Count();
        return total.GetValueOrDefault();
      }
    }

    public string Subject
    {
      get => _subject;
      set
      {
        if ( _subject != value )
        {
          _subject = value;
          _message.Validation.RevalidateEnvelope();
        }
      }
    }
   
    public MelvimexMessageConversation( IMelvimexMessageOutlookEmail message )
    {
      // Starts with an empty list, so callers that call ToList on QuotedMessageIds have a value
      // before any assignment. Later assignments may still set it to null.
      _quotedMessageIds = new List<long>();
      _message = message;
    }

    public async Task CleanupEnvelopeAsync()
    {
      // Cleanup runs only for a draft that has a server id, has an account and was not sent.
      if ( OnServerID != null && _message.Account != null && !_message.IsSent )
      {
        var id = OnServerID;
        // The id is cleared before the request, so a second call does nothing. For replies the id
        // is only dropped locally and no delete request is sent.
        OnServerID = null;
        if ( !IsReply )
        {
          await MelvimexCore.Get<IApiService>()
            .Request<DeleteResponse>( apiClient => apiClient.Drafts.DraftByUuid.Delete( id ), _message.Account );
        }
      }
    }

    public DateTimeOffset? CreateDateOffset( double? timeValue, TimeConstructType? etimeConstruct )
    {
      return ETimeConstructHelper.ToDateOffset( timeValue, etimeConstruct );
    }

    // During the validation phase, files may not be ready to be sent yet. So sometimes we just want to supply the BodyText instead of BodyTextForValidation,
    // using a check if the message is being sent.
    public Melvimex.Communication.Api.Models.DraftRequest CreateDraft(bool useBodyTextForValidation = false) {
      // The validation text may be used only when the caller asks for it; see
      // ShouldUseValidationBody for when that request is overridden.
      useBodyTextForValidation = ShouldUseValidationBody(useBodyTextForValidation);

      // The correlation id is the message id in "D" format. Document ids are looked up only when a
      // message id is present, and they are null otherwise.
      return new Melvimex.Communication.Api.Models.DraftRequest {
        CreatorType = EDraftCreatorType.Plugin,
        DraftCorrelationId = _message.MelvimexMessageId.MessageId.ToString( "D" ),
        Body = (useBodyTextForValidation ? _message.Bodies.BodyTextForValidation : _message.Bodies.BodyText) ?? String.Empty,
        Files = SetDraftFiles(),
        ContentType = _message.Bodies.ContentType,
        Quote = SetDraftQuote( ),
        Recipients = SetDraftRecipients(),
        Subject = Subject,
        ScheduledExpiration = SetDraftExpiration(),
        EmailProperties = new EmailProperties {
          EmailSensitivityLabel = _message.MSIPLabel.Value
        },
        DocumentIds = _message.MelvimexMessageId?.MessageId == null ? null : MelvimexCore.Get<IMelvimexNestDocumentsProvider>().ByMelvimexMessageId(_message.MelvimexMessageId.MessageId)?.ToList()
      };
    }

    /// <summary>
    /// Carries only the body, the files and the content type. Expiration starts as null and is
    /// filled in by the two parameter builders below when one is configured.
    /// </summary>
    public ConversationDraftRequest CreateConversationDraft(bool useBodyTextForValidation = false) {
      useBodyTextForValidation = ShouldUseValidationBody(useBodyTextForValidation);

      return new ConversationDraftRequest {
        CreatorType = EDraftCreatorType.Plugin,
        Body = (useBodyTextForValidation ? _message.Bodies.BodyTextForValidation : _message.Bodies.BodyText) ?? String.Empty,
        Files = _message.MessageFiles.ServerIds.ToList(),
        ContentType = _message.Bodies.ContentType,
        ScheduledExpiration = null
      };
    }

    /// <summary>
    /// Wraps a conversation draft built through the owning message's Conversation, then adds the
    /// expiration and the incoming download grant.
    /// </summary>
    public PostRequestParameter CreatePostRequestParameter() {
      var parameter = new PostRequestParameter {
        Draft = _message.Conversation.CreateConversationDraft(false)
      };

      // Expiration is added only when it is set, set correctly and has a method. Unlike
      // SetDraftExpiration, ExpiresAt here takes the non-nullable value of the computed offset.
      if (_message.Expiration != null && _message.Expiration.ExpirationSet && _message.Expiration.ExpirationSetCorrectly)
      {
        if (_message.Expiration.ExpirationMethod.HasValue)
        {
          parameter.Draft.ScheduledExpiration = new ScheduledExpirationRequest
          {
            Action = DateTimeOffsetHelper.ToAPIEnum(_message.Expiration.ExpirationMethod.Value),
            ExpiresAt = CreateDateOffset(_message.Expiration.TimeValue, _message.Expiration.TimeConstruct.Value).Value
          };
        }
      }

      parameter.DownloadGrantToken = _message.Conversation.IncomingDownloadGrant;

      return parameter;
    }

    /// <summary>
    /// Same as CreatePostRequestParameter, but it also lists each file on the server, with
    /// SmtpOverridden as the inverse of IsAttachedViaMelvimex.
    /// </summary>
    public MetadataRequestParameter CreateMetadataPostRequestParameter() {
      var parameter = new MetadataRequestParameter {
        Draft = _message.Conversation.CreateConversationDraft(false),
        FilesInfo = _message.MessageFiles.FilesOnServer.Select(f => new CommonFileInfo { FileId = f.OnServerID, SmtpOverridden = !f.IsAttachedViaMelvimex }).ToList()
      };

      if (_message.Expiration != null && _message.Expiration.ExpirationSet && _message.Expiration.ExpirationSetCorrectly)
      {
        if (_message.Expiration.ExpirationMethod.HasValue)
        {
          parameter.Draft.ScheduledExpiration = new ScheduledExpirationRequest
          {
            Action = DateTimeOffsetHelper.ToAPIEnum(_message.Expiration.ExpirationMethod.Value),
            ExpiresAt = CreateDateOffset(_message.Expiration.TimeValue, _message.Expiration.TimeConstruct.Value).Value
          };
        }
      }

      parameter.DownloadGrantToken = _message.Conversation.IncomingDownloadGrant;

      return parameter;
    }

    /// <summary>
    /// Turning it on selects the id of every message in the incoming conversation that is not
    /// revoked. Turning it off gives an empty list. Both go through the QuotedMessageIds setter, so
    /// the envelope is revalidated. Turning it on needs an incoming message with a conversation.
    /// </summary>
    public void SetForwardAllOnOrOff( bool setOn )
    {
      QuotedMessageIds = setOn ? _incomingMessage.Conversation.Messages.Where(m => m.Revoked == false)
                                 .Select( m => m.Id ).ToList()
                             : new List<long>();
    }

    #region IMelvimexMessageConversation
    /// <summary>
    /// Returns false when full access cannot be forced, or, for quotes, when the conversation data
    /// is still incomplete after waiting. It returns true otherwise, including when no incoming
    /// message is obtained or neither reply nor quote is set.
    /// </summary>
    bool Melvimex.Conversations.IMelvimexMessageConversation.ApplyPreferences( MelvimexConversationModulePreferences preferences )
    {
      IsQuote                      = preferences.IsQuote;
      IsForwardAll                 = preferences.IsForwardAll;
      IsForwardSingle              = preferences.IsForwardSingle;
      IsReply                      = preferences.IsReply;
      IsForwardAllOriginalValue    = preferences.IsForwardAllOriginalValue;
      IsForwardSingleOriginalValue = preferences.IsForwardSingleOriginalValue;
      IsReplyAllOriginalValue      = preferences.IsReplyAllOriginalValue;
      IsReplyToSenderOriginalValue = preferences.IsReplyToSenderOriginalValue;
      QuotedMessageIds             = preferences.QuotedMessageIds;
      OnServerID                   = preferences.OnServerID;
      Subject                      = preferences.Subject;

      if ( IsReply || IsQuote )
      {
        var incomingId = new MelvimexIncomingIdentifier
        {
          ReceiveDate = preferences.IncomingIdReceiveDate,
          EntryId     = preferences.IncomingEntryId,
          Subject     = preferences.IncomingIdSubject
        };
        var incomingMessage = _melvimexMain.GetOrCreateIncomingMessage( incomingId );
        if ( incomingMessage != null )
        {
          MelvimexCore.Get<ILogger>().LogMessage( "About to set message info." , ELogLevel.Info);
          // The incoming message is given the account address, the server draft id and the saved
          // message index before it is attached as IncomingMessage.
          incomingMessage.SetMessageInfo( _message.Account.EmailAddress, OnServerID, preferences.IncomingMessageIndex, null, true, false );
          IncomingMessage = incomingMessage;
          if ( !_message.ForceFullAccess() )
          {
            return false;
          }

          if ( IsQuote )
          {
            if ( !_message.ForceFullAccess() )
            {
              return false;
            }

            if ( !incomingMessage.Conversation.AllDataReceived )
            {
              var sw = new Stopwatch();
              sw.Start();
              // Polls every 500 ms on the calling thread for up to about 2000 ms. If data never
              // arrives, that is about four sleeps before it gives up and returns false.
              while ( !incomingMessage.Conversation.AllDataReceived && sw.ElapsedMilliseconds < 2000 )
              {
                Thread.Sleep( 500 );
              }
              if( !incomingMessage.Conversation.AllDataReceived )
              {
                return false;
              }
            }

            return true;
          }
        }
      }
      return true;
    }

    void Melvimex.Conversations.IMelvimexMessageConversation.FillPreferences( MelvimexConversationModulePreferences preferences )
    {
      // The incoming identifier fields are written only when there is an incoming message;
      // otherwise the values already in the preferences are left as they are.
      if ( _incomingMessage != null )
      {
        preferences.IncomingIdReceiveDate   = _incomingMessage.Identifier.ReceiveDate;
        preferences.IncomingEntryId         = _incomingMessage.Identifier.EntryId;
        preferences.IncomingIdSubject       = _incomingMessage.Identifier.Subject;
        preferences.IncomingMessageIndex    = _incomingMessage.MessageIndex;
      }

      preferences.IsQuote                      = IsQuote;
      preferences.IsForwardAll                 = IsForwardAll;
      preferences.IsForwardSingle              = IsForwardSingle;
      preferences.IsReply                      = IsReply;
      // QuotedMessageIds must be non-null here, because ToList is called on it directly.
      preferences.QuotedMessageIds             = QuotedMessageIds.ToList();
      preferences.OnServerID                   = OnServerID;
      preferences.Subject                      = Subject;
      preferences.IsForwardAllOriginalValue    = IsForwardAllOriginalValue;
      preferences.IsForwardSingleOriginalValue = IsForwardSingleOriginalValue;
      preferences.IsReplyAllOriginalValue      = IsReplyAllOriginalValue;
      preferences.IsReplyToSenderOriginalValue = IsReplyToSenderOriginalValue;
    }
    #endregion

    /// <summary>
    /// Builds the sender from the account's canonical address and profile; any missing part becomes
    /// null.
    /// </summary>
    private Recipient BuildSenderAsRecipient(ERecipientType eRecipientType) {
      return new Melvimex.Communication.Api.Models.Recipient {
                Email = _message.Account?.EmailAddress?.Canonical,
                FullName = _message.Account?.Profile?.FullName,
                Language = _message.Account?.Profile?.Language,
                Phonenumber = _message.Account?.Profile?.PhoneNumber,
                RecipientType = eRecipientType
              };
    }

    /// <summary>
    /// Returns null unless an expiration is set, set correctly and has a method. Only CreateDraft
    /// uses it, and there ExpiresAt may stay nullable.
    /// </summary>
    private ScheduledExpirationDraft SetDraftExpiration() {
      ScheduledExpirationDraft scheduledExpiration = null;
      if (_message.Expiration != null && _message.Expiration.ExpirationSet && _message.Expiration.ExpirationSetCorrectly) {
        if (_message.Expiration.ExpirationMethod.HasValue) {
          scheduledExpiration = new ScheduledExpirationDraft {
            Action = DateTimeOffsetHelper.ToAPIEnum(_message.Expiration.ExpirationMethod.Value),
            ExpiresAt = CreateDateOffset(_message.Expiration.TimeValue, _message.Expiration.TimeConstruct.Value)
          };
        }
      }

      return scheduledExpiration;
    }

    private List<string> SetDraftFiles() {
      return _message.MessageFiles.ServerIds.ToList();
    }

    /// <summary>
    /// A quote is sent only when IsQuote is true and at least one message id is quoted. An empty id
    /// list turns the request back into null.
    /// </summary>
    private QuoteRequest SetDraftQuote() {
      var result = IsQuote ? new QuoteRequest {
        ConversationId = IncomingMessage?.Conversation?.ConversationId,
        MessageIds = QuotedMessageIds.ToList(),
        DownloadGrant = IncomingDownloadGrant
      } : null;

      if (result != null) {
        if (result.MessageIds == null || result.MessageIds.Count == 0) {
          result = null;
        }
      }

      return result;
    }

    private ICollection<Recipient> SetDraftRecipients() {
      var recipients = _message.Recipients.ToModel();

      var senderAsBCCRecipient = BuildSenderAsRecipient(ERecipientType.Bcc);
      var senderAsToRecipient = BuildSenderAsRecipient(ERecipientType.To);

      // The rewrite happens only when the sender appears as a BCC recipient (case-insensitive).
      // Then every entry with the sender's address, of any type, is removed and the sender is
      // added once as To. For example, To a@x, Bcc me@x and Cc ME@X become To a@x and To me@x.
      if (recipients.Any((r) => string.Equals(r.Email, senderAsBCCRecipient.Email, StringComparison.OrdinalIgnoreCase) && r.RecipientType == senderAsBCCRecipient.RecipientType)) {
        var recipientsList = recipients.ToList();
        recipientsList.RemoveAll(r => {
          return string.Equals(r.Email, senderAsBCCRecipient.Email, StringComparison.OrdinalIgnoreCase);
        });

        recipients = recipientsList;
        recipients.Add(senderAsToRecipient);
      }

      return recipients;
    }

    private bool ShouldUseValidationBody(bool useBodyTextForValidation) {
      // The validation text is kept only when the caller asked for it and either the message is
      // not being sent or BodyText is null. For example, a request made while sending with
      // BodyText "Hi" gives false, so the real body is used.
      useBodyTextForValidation &= !_message.IsBeeingSent || _message.Bodies.BodyText == null;


      return useBodyTextForValidation;
    }
  }
}
