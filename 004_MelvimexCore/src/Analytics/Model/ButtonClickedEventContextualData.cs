/*
 * Carries the raw inputs that ContextCreator.CreateContextButtonClicked turns into screen,
 * conversation, delegation and instance contexts. Any property may be left null.
 */
using Melvimex.Accounts;

namespace Melvimex.Core.Analytics.Model;

public class ButtonClickedEventContextualData
{
    public string InstanceId { get; set; }
    public string ScreenId { get; set; }
    public string ScreenName { get; set; }
    public string ConversationId { get; set; }

    public string BccOfConversationUuid { get; set; }

    public IAccount Account { get; set; }
}
