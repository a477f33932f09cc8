/*
 * Web socket contract. It initialises, subscribes an account to updates for the given conversation
 * ids with a callback conversation, and unsubscribes the account.
 */
using Melvimex.Accounts;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexWebSocket
  {
    bool HasWebSocket { get; }

    void Initialize();
    void RegisterForConversationUpdates(IAccount account, System.Collections.Generic.IEnumerable< string> conversationIds, IMelvimexIncomingConversation callback);
    void UnsubscribeAccount(IAccount account);
  }
}
