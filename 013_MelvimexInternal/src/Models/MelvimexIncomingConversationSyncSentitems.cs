/*
 * Incoming conversation variant that syncs sent items: it resolves its owning account from the
 * email address, fetches the incoming share's metadata through that account, and initialises
 * access through the sync-sent-item path.
 */
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Communication;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;

namespace Melvimex.Internal.Models
{
  public class MelvimexIncomingConversationSyncSentitems : MelvimexIncomingConversation
  {
    public MelvimexIncomingConversationSyncSentitems(string conversationId) : base(conversationId)
    {}

    public override void UpdateOwner(EmailAddress email)
    {
      Email = email;
      // Null when no account is set, which forces the lookup below.
      var isSameAccount = Account?.ForEmailAddress(email);
      if (isSameAccount == true)
        return;

      // The lookup result is cast with as, so an account that is not an IMelvimexAccount leaves
      // Account null.
      Account = MelvimexCore.Get<IAccountManager>().GetAccount(email) as IMelvimexAccount;
    }

    protected override async Task InitAccess(string shareId)
    {
      var response = await MelvimexCore.Get<IApiService>().Request(
        apiClient => apiClient.SharesIn.InShareUuid.Get(shareId), Account);
      // On a non-OK response no fields change and access is not initialised.
      if (response.HasOKContent())
      {
        Revoked = response.ContentOK.Revoked;
        ShareId = response.ContentOK.Id;
        MetaDataReceived = true;
        // Runs only after Revoked, ShareId and MetaDataReceived are set from the response.
        await InitializeAccess(response.ContentOK);
      }
    }

    protected override async Task InitializeAccess(GetOKContent shareContent)
    {
      Access = new MelvimexIncomingAccess(this);
      await Access.InitializeSyncSentItem(shareContent);
    }
  }
}
