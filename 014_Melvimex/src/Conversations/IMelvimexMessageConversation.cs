/*
 * Conversation part of a message: a subject and a reply flag, plus copying settings to and from a
 * MelvimexConversationModulePreferences object. ApplyPreferences returns a bool, but
 * FillPreferences returns nothing.
 */
using Melvimex.Preferences;

namespace Melvimex.Conversations
{
    public interface IMelvimexMessageConversation
    {
        string Subject { get; set; }

        bool IsReply { get; set; }

        bool ApplyPreferences(MelvimexConversationModulePreferences preferences);

        void FillPreferences(MelvimexConversationModulePreferences preferences);
    }
}
