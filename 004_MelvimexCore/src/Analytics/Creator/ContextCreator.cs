/*
 * Builds the analytics context objects attached to a button-click event from one
 * ButtonClickedEventContextualData record. CreateContextButtonClicked passes each part of the
 * record to its own factory. Each factory returns null instead of an empty object when its
 * identifying input is missing, so an absent context stays null on the event. The draft context is
 * always left null.
 */
#region

using Melvimex.Analytics.Models.Com.Melvimex;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Core.Analytics.Model;

#endregion

namespace Melvimex.Core.Analytics.Creator;

public static class ContextCreator
{
    public static ContextButtonClicked CreateContextButtonClicked(ButtonClickedEventContextualData buttonClickedEventContextualData)
    {
        return new ContextButtonClicked
        {
            ZofpScreenContextClient = CreateZofpScreenContext(buttonClickedEventContextualData.ScreenId, buttonClickedEventContextualData.ScreenName),
            ConversationContext = CreateConversationContext(buttonClickedEventContextualData.ConversationId, buttonClickedEventContextualData.BccOfConversationUuid),
            DelegationContext = CreateDelegationContext(buttonClickedEventContextualData.Account),
            ZofpDraftContextClient = null,
            ZofpInstanceContextClient = CreateZofpInstanceContext(buttonClickedEventContextualData.InstanceId),
        };
    }

    /// <summary>
    /// A null, empty or whitespace-only screenId counts as missing. screenName is copied as given,
    /// even when it is null.
    /// </summary>
    public static ZofpScreenContext CreateZofpScreenContext(string screenId, string screenName = null)
    {
        if (!string.IsNullOrWhiteSpace(screenId))
        {
            return new ZofpScreenContext
            {
                ScreenId = screenId,
                ScreenName = screenName
            };
        }

        return null;
    }

    /// <summary>
    /// Only conversationId decides whether a context is built. The second id is copied unchecked
    /// and may be null.
    /// </summary>
    public static ConversationContext CreateConversationContext(string conversationId, string bccOfConversationUuid = null)
    {
        if (!string.IsNullOrWhiteSpace(conversationId))
        {
            return new ConversationContext
            {
                ConversationUuid = conversationId,
                BccOfConversationUuid = bccOfConversationUuid
            };
        }

        return null;
    }

    public static ZofpInstanceContext CreateZofpInstanceContext(string instanceId)
    {
        if (!string.IsNullOrWhiteSpace(instanceId))
        {
            return new ZofpInstanceContext
            {
                ZofpInstanceId = instanceId,
            };
        }

        return null;
    }

    /// <summary>
    /// Returns a context only when the account exists, has a delegate, and both the delegate's id
    /// and the account's own id are set. The delegate account becomes the "from" side and the
    /// account itself the "to" side.
    /// </summary>
    public static DelegationContext CreateDelegationContext(Melvimex.Accounts.IAccount account)
    {
        // The property pattern also fails for a null account, so no separate null check is needed.
        if (account is not { HasDelegate: true})
        {
            return null;
        }

        if (account.Config.DelegateAccountId == null || account.AccountId == null)
        {
            return null;
        }

        return new DelegationContext
        {
            DelegatedFromAccountUuid = account.Config.DelegateAccountId,
            DelegatedToAccountUuid = account.AccountId,
        };
    }
}
