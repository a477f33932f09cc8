/*
 * Picks a card template for message-list items by their wrapper type, looking each template up by
 * resource key from the container; unrecognised items get null.
 */
using System.Windows;
using System.Windows.Controls;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Custom
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        #region Methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item, or a container that is not a FrameworkElement, skips every lookup.
            if (container is FrameworkElement frameworkelement
                && item != null)
            {
                // Checked first, so a ForwardMessageWrapper always gets the draft card.
                if (item is ForwardMessageWrapper)
                {
                    return frameworkelement.FindResource("MessageCard_Draft") as DataTemplate;
                }

                // Message and event wrappers are tested only inside this branch; a
                // ConversationItemWrapper that is neither returns null, and the quoted-message
                // test runs only for items outside it.
                if (item is ConversationItemWrapper)
                {
                    if (item is MessageWrapper)
                    {
                        return frameworkelement.FindResource("MessageCard_Inbox") as DataTemplate;
                    }
                    else if (item is EventWrapper)
                    {
                        return frameworkelement.FindResource("EventCard") as DataTemplate;
                    }
                }
                else if (item is MelvimexQuotedMessageWrapper)
                {
                    return frameworkelement.FindResource("QuotedMessage") as DataTemplate;
                }
            }
            return null;
        }

        #endregion Methods
    }
}
