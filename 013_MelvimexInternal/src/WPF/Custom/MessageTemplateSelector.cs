/*
 * Chooses a message template by wrapper type and looks it up by resource key from the container
 * upward. A ForwardMessageWrapper gets the draft card. A ConversationItemWrapper gets the inbox
 * card when it is a MessageWrapper and the event card when it is an EventWrapper. A
 * MelvimexQuotedMessageWrapper gets the quoted template. FindResource throws when a key cannot be
 * found.
 */
using System.Windows;
using System.Windows.Controls;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Custom
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is FrameworkElement element && item != null)
            {
                if (item is ForwardMessageWrapper forwardDraft)
                    return element.FindResource("MessageCard_Draft") as DataTemplate;
                else if (item is ConversationItemWrapper conversationItemWrapper)
                {
                    if (item is MessageWrapper messageWrapper)
                        return element.FindResource("MessageCard_Inbox") as DataTemplate;
                    else if (item is EventWrapper eventWrapper)
                        return element.FindResource("EventCard") as DataTemplate;
                }
                else if (item is MelvimexQuotedMessageWrapper melvimexQuotedMessageWrapper)
                    return element.FindResource("QuotedMessage") as DataTemplate;
            }
            // A null item, a container that is not a FrameworkElement, or any other type returns
            // null, so no custom template is chosen.
            return null;
        }
    }
}
