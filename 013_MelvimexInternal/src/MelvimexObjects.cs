/*
 * Keeps in-memory registries of outgoing Outlook messages, incoming messages and incoming
 * conversations, each list guarded by its own lock object. Lookups and get-or-create calls search
 * under the matching lock, and removals drop an item inside the lock but await its Close outside
 * it. Close warns about files still uploading or downloading, then closes and clears the three
 * collections in turn. It also records one object as the active one through IActiveObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.Models;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal
{
  public class MelvimexObjects : IActiveObject
  {
    protected readonly object _incomingConversationLock;
    protected readonly object _incomingMessagesLock;
    protected readonly object _messagesLock;

    /// <summary>
    /// Set by derived classes; AddMessage ignores new messages once it is true.
    /// </summary>
    protected bool _closed = false;

    protected ICollection<IMelvimexIncomingConversation> _incomingConversations;
    protected ICollection<IMelvimexIncomingMessage> _incomingMessages;
    protected ICollection<IMelvimexMessageOutlookEmail> _messages;

    /// <summary>
    /// Held for IActiveObject; only one object is active at a time, and a new SetActive replaces
    /// it.
    /// </summary>
    private object _currentActive;

    public MelvimexObjects()
    {
      _messages = new List<IMelvimexMessageOutlookEmail>();
      _messagesLock = new object();
      _incomingMessages = new List<IMelvimexIncomingMessage>();
      _incomingMessagesLock = new object();
      _incomingConversations = new List<IMelvimexIncomingConversation>();
      _incomingConversationLock = new object();
    }

    public void AddMessage(IMelvimexMessageOutlookEmail message)
    {
      if (_closed)
        return;

      lock (_messagesLock)
      {
        _messages.Add(message);
      }
    }

    public virtual async Task Close()
    {
      // Gathered before anything is closed, so the warning lists files that are still in transfer.
      var uploading = _messages.SelectMany(m => m.MessageFiles.Files).Where(f => f.Status == Models.EFileStatus.Uploading).ToList();
      var downloading = _incomingConversations.SelectMany(m => m.Files).Where(f => f.Value.Status == Models.EIncomingFileStatus.Downloading || f.Value.Status == Models.EIncomingFileStatus.PendingDownload).Select(c => c.Value).ToList();
      if (uploading.Count > 0 || downloading.Count > 0)
      {
        MelvimexCore.Get<IUIController>().ShowCloseWarning(uploading, downloading);
      }

      foreach (var message in _messages)
      {
        await message.Close();
      }

      _messages.Clear();

      foreach (var message in _incomingMessages)
      {
        await message.Close();
      }

      _incomingMessages.Clear();

      foreach (var con in _incomingConversations)
      {
        await con.Close();
      }

      _incomingConversations.Clear();
    }

    public async Task<bool> DeleteMessage(IMelvimexMessageOutlookEmail message)
    {
      // The message is deleted first, then dropped from the registry and closed by RemoveMessage.
      await message.Delete();

      bool result = await RemoveMessage(message);

      return result;
    }

    public IMelvimexMessageOutlookEmail GetMessage(MelvimexMessageId melvimexMessageId)
    {
      lock (_messagesLock)
      {
        return _messages.FirstOrDefault(a => a.MelvimexMessageId == melvimexMessageId);
      }
    }

    public IMelvimexIncomingConversation GetOrCreateIncomingConversation(string conversationId, EmailAddress email)
    {
      lock (_incomingConversationLock)
      {
        // Conversations match on both id and email, so the same id under two accounts gives two
        // entries.
        IMelvimexIncomingConversation con = _incomingConversations.FirstOrDefault(m => m.ConversationId == conversationId && m.Email == email);

        if (con == null)
        {
          con = new MelvimexIncomingConversation(conversationId);
          _incomingConversations.Add(con);
        }

        if (con != null)
        {
          // Runs for found and new conversations alike, so the owner is refreshed on every call.
          con.UpdateOwner(email);
        }
        return con;
      }
    }

    public MelvimexIncomingConversationSyncSentitems GetOrCreateIncomingConversationForSyncing(string conversationId, EmailAddress email)
    {
      lock (_incomingConversationLock)
      {
        // The cast means a matching conversation of another type gives null, and a new syncing
        // conversation is added next to it.
        MelvimexIncomingConversationSyncSentitems con = _incomingConversations.FirstOrDefault(m => m.ConversationId == conversationId && m.Email == email) as MelvimexIncomingConversationSyncSentitems;

        if (con == null)
        {
          con = new MelvimexIncomingConversationSyncSentitems(conversationId);
          con.UpdateOwner(email);
          _incomingConversations.Add(con);
        }
        return con;
      }
    }

    bool IActiveObject.IsActive(object obj)
    {
      // Reference comparison against the last object passed to SetActive.
      return _currentActive == obj;
    }

    public async Task<bool> RemoveIncomingMessage(IMelvimexIncomingIdentifier identifier)
    {
      IMelvimexIncomingMessage current = null;
      bool changed = false;
      lock (_incomingMessagesLock)
      {
        current = _incomingMessages.FirstOrDefault(m => m.Identifier?.Equals(identifier) == true);
        if (current != null)
        {
          changed = _incomingMessages.Remove(current);
        }
      }
      // Closed only after leaving the lock.
      if (current != null)
        await current.Close();

      return changed;
    }

    public async Task<bool> RemoveMessage(IMelvimexMessageOutlookEmail message)
    {
      bool exists = false;
      if (message != null)
      {
        lock (_messagesLock)
        {
          // Close runs even when the message was not in the list; the result says only whether it
          // was removed.
          exists = _messages.Remove(message);
        }
        await message.Close();
      }

      return exists;
    }

    void IActiveObject.SetActive(object obj)
    {
      _currentActive = obj;
    }

    public IMelvimexIncomingMessage GetOrCreateIncomingMessage(IMelvimexIncomingIdentifier identifier)
    {
      lock (_incomingMessagesLock)
      {
        IMelvimexIncomingMessage message = _incomingMessages.FirstOrDefault(m => m.Identifier?.Equals(identifier) == true);

        if (message == null)
        {
          // The message id is built from the identifier's EntryId.
          message = new MelvimexIncomingMessage(new MelvimexMessageId(identifier.EntryId)) { Identifier = identifier };
          _incomingMessages.Add(message);
        }

        return message;
      }
    }

    public IMelvimexIncomingMessage GetOrCreateIncomingMessage(string conversationId, long messageIndex, EmailAddress accountEmail)
    {
      lock (_incomingMessagesLock)
      {
        // Messages with no conversation or no account never match, so a new one is created for
        // them.
        IMelvimexIncomingMessage message = _incomingMessages.FirstOrDefault(m => m.MessageIndex == messageIndex && m.Conversation?.ConversationId == conversationId && (m.Account?.ForEmailAddress(accountEmail) ?? false));

        if (message == null)
        {
          message = new MelvimexIncomingMessage(new MelvimexMessageId());
          MelvimexCore.Get<ILogger>().LogMessage("About to set message info", ELogLevel.Debug);
          message.SetMessageInfo(accountEmail, conversationId, messageIndex);
          _incomingMessages.Add(message);
        }

        return message;
      }
    }
  }
}
