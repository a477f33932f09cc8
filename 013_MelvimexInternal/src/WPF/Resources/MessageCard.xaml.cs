/*
 * Holds the event handlers behind the message-card templates in a resource dictionary. Most
 * handlers take the MessageWrapper from the sender's DataContext (the connected-service handler
 * uses Tag). Menu-item handlers first close the enclosing menu popup through ClosePopup. They then
 * pass the work to the wrapper itself, or to the plugin caller or UI controller. Several handlers
 * set e.Handled so the click does not bubble to the card underneath. The two attachment-download
 * menu items also record an analytics button-click event through LogButtonClicked.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Melvimex.Accounts;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Core.Analytics.Creator;
using Melvimex.Core.Analytics.Model;
using Melvimex.Core.Config;
using Melvimex.Extensions.Analytics;
using Melvimex.Internal.Analytics.Tracking;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Internal.Webapp;
using Melvimex.Internal.WPF.Utils;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Resources
{
    public partial class MessageCard : ResourceDictionary
    {
        /// <summary>
        /// Both services are resolved once, when the dictionary is constructed, and are shared by
        /// every handler.
        /// </summary>
        protected readonly IPluginCaller _melvimexPluginCaller = MelvimexCore.Get<IPluginCaller>();
        protected readonly IUIController _melvimexUIController = MelvimexCore.Get<IUIController>();

        public MessageCard()
        {
            try
            {
                // Errors raised while loading the XAML are logged and swallowed, so constructing
                // the dictionary does not throw.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        private void ClosePopup(DependencyObject element)
        {
            // Menu items sit inside a Grid named "DummyGrid" whose Tag holds the popup that owns
            // them. If there is no such ancestor, or its Tag is not a Popup, nothing is closed.
            var parent = WPF.Utils.Utils.FindParent<Grid>(element, "DummyGrid");
            if (parent?.Tag is Popup popup)
            {
                popup.IsOpen = false;
            }
        }

        private async void ConnectedService_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Handled is set before the first await, because routing carries on as soon as the
            // handler returns at the await.
            e.Handled = true;

            if (sender is FrameworkElement element && element.Tag is MessageWrapper messageWrapper)
            {
                // Here the Tag carries the message and the DataContext is the clicked service
                // item.
                if (element.DataContext is ConnectedService service && messageWrapper != null && service != null)
                {
                    var success = await messageWrapper.ConnectedServices.SendToConnectedService(service.ServiceId);
                    // The boolean result only chooses between the success and failure alert texts.
                    _melvimexUIController.ShowAlert(success ? ResourceProvider.GetString("melvimexSendToConnectedServiceSuccess") : ResourceProvider.GetString("melvimexSendToConnectedServiceFailure"), success);
                }
            }
        }

        private void CopyMessage_MouseLeftUpButton(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (sender is Border border)
            {
                ClosePopup(border);
                if (border.DataContext is MessageWrapper messageWrapper)
                {
                    // Restricted to this one message by its Id, so the clipboard gets this
                    // message's HTML rather than the whole conversation.
                    var htmlBlock = messageWrapper.ZivMessage.GetMessageHtml(currentMessageOnly: true, messageId: messageWrapper.Message.Id);
                    GeneralUtils.AddHTMLToClipboard(htmlBlock);
                }
            }
        }

        private void DotsMenu_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (sender is PackIcon packIcon)
            {
                // The direct cast requires the icon to be hosted in a content element inside a
                // TextBlock.
                var textBlock = ((FrameworkContentElement)packIcon.Parent).Parent as TextBlock;
                if (textBlock != null)
                {
                    // The menu popup is looked up among the children of the TextBlock's parent by
                    // the name "MenuPopUp".
                    var popup = textBlock.Parent.FindChild<Popup>("MenuPopUp");
                    if (popup != null)
                    {
                        popup.IsOpen = true;
                    }
                }
            }
        }

        private void DownloadAllButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.DataContext is MessageWrapper messageWrapper)
            {
                // This button path downloads without logging an analytics event, unlike the menu
                // item below.
                messageWrapper.Attachments.DownloadAttachments();
            }
        }

        private void DownloadMessageToLocal_MouseLeftUpButton(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (sender is Border border)
            {
                ClosePopup(border);
                if (border.DataContext is MessageWrapper messageWrapper)
                {
                    _melvimexPluginCaller.HandleDownloadMessageToMail(messageWrapper.ZivMessage);
                }
            }
        }

        /// <summary>
        /// Unlike the other menu handlers, this one does not mark the event handled.
        /// </summary>
        private void DownloadAttachments_MouseLeftUpButton(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                ClosePopup(border);
                if (border.DataContext is MessageWrapper messageWrapper)
                {
                    messageWrapper.Attachments.DownloadAttachments();
                    // The border's Uid serves as the button id for the tracking-data lookup.
                    LogButtonClicked(border.Uid, messageWrapper.Account);
                }
            }
        }

        private void DownloadAttachmentsAndDeliveryReport_MouseLeftUpButton(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (sender is Border border)
            {
                ClosePopup(border);
                if (border.DataContext is MessageWrapper messageWrapper)
                {
                    messageWrapper.DownloadAttachmentsAndDeliveryReport();
                    LogButtonClicked(border.Uid, messageWrapper.Account);
                }
            }
        }

        private async void PrintMessage_MouseLeftUpButton(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (sender is Border border)
            {
                ClosePopup(border);
                if (border.DataContext is MessageWrapper messageWrapper)
                {
                    await messageWrapper.PrintMessageAsync();
                }
            }
        }

        private void EditScheduledExpiration_Click(object sender, RoutedEventArgs e)
        {
            // A Hyperlink is a content element, not a FrameworkElement, so it needs its own branch
            // to reach its DataContext.
            MessageWrapper messageWrapper = null;
            if (sender is FrameworkElement element)
            {
                messageWrapper = element.DataContext as MessageWrapper;
            }
            else if (sender is Hyperlink hyperLink)
            {
                messageWrapper = hyperLink.DataContext as MessageWrapper;
            }

            if (messageWrapper != null)
            {
                _melvimexUIController.ShowMessageExpirationDialog(messageWrapper);
            }
        }

        private void Forward_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (sender is Border border)
            {
                ClosePopup(border);
                if (border.DataContext is MessageWrapper messageWrapper)
                {
                    // Forward and Reply pass the message Id so the action targets this message;
                    // ReplyAll below passes only the conversation message.
                    _melvimexPluginCaller.HandleForward(messageWrapper.ZivMessage, messageWrapper.Message.Id);
                }
            }
        }

        private async void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (!(sender is Hyperlink element))
            {
                return;
            }

            var messageWrapper = element.DataContext;
            MessageWrapper message = messageWrapper as MessageWrapper;
            if (message == null)
            {
                return;
            }

            CallWrapper.WrapCall(() =>
            {
                 // Opens the conversation's share in the web app for the message's account, with
                 // the launch routed through CallWrapper.WrapCall.
                 MelvimexCore.Get<WebappLauncher>().OpenShare(message.ZivMessage.Conversation.ShareId, message.ZivMessage.Account);
            });
        }

        /// <summary>
        /// This is one of three entry points to ShowMessageInfo; only this menu version closes the
        /// popup.
        /// </summary>
        private void MessageInfo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                ClosePopup(border);
                if (border.DataContext is MessageWrapper messageWrapper)
                {
                    messageWrapper.ShowMessageInfo();
                }
            }
        }

        private void OpenDetailsControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement frameworkElement)
            {
                if (frameworkElement.DataContext is MessageWrapper messageWrapper)
                {
                    messageWrapper.ShowMessageInfo();
                }
            }
        }

        private void OpenDetailsControl_MouseLeftButtonUp_PackIcon(object sender, MouseButtonEventArgs e)
        {
            if (sender is PackIcon frameworkElement)
            {
                // The cast is only an upcast to reach DataContext, because PackIcon is itself a
                // FrameworkElement.
                if (((FrameworkElement)frameworkElement).DataContext is MessageWrapper messageWrapper)
                {
                    messageWrapper.ShowMessageInfo();
                }
            }
        }

        private void OriginalMessage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                // The DataContext is expected to be a quoted-message wrapper whose parent carries
                // the quote's conversation id and account.
                var quotedMessageWrapper = border.DataContext as MelvimexQuotedMessageWrapper;

                CallWrapper.WrapCall(() =>
                {
                    var melvimexMessage = MelvimexCore.Get<MelvimexMain>().GetOrCreateIncomingMessage(quotedMessageWrapper.ParentMessageWrapper.QuoteInformation.QuoteConversationId, 1, quotedMessageWrapper.ParentMessageWrapper.ZivMessage.Account.EmailAddress);
                    // The original message is looked up or created from the quoted conversation id
                    // and the parent's account address, then shown.
                    _melvimexUIController.ShowOriginalMessage(melvimexMessage);
                });
            }
        }

        private void QuoteDownloadAllButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                if (button.DataContext is MelvimexQuotedMessageWrapper wrapper)
                {
                    wrapper.QuoteDownloadAll();
                }
            }
        }

        private void Reply_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (sender is Border border)
            {
                ClosePopup(border);
                if (border.DataContext is MessageWrapper messageWrapper)
                {
                    _melvimexPluginCaller.HandleReply(messageWrapper.ZivMessage, messageWrapper.Message.Id);
                }
            }
        }

        private void ReplyAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            // Attached to the reply-all icon directly, so there is no menu popup to close.
            if (sender is PackIcon element)
            {
                if (((FrameworkElement)element).DataContext is MessageWrapper messageWrapper)
                {
                    _melvimexPluginCaller.HandleReplyAll(messageWrapper.ZivMessage);
                }
            }
        }

        private void SendTo_Click(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // The connected-services popup is a sibling of the clicked element and is found by
                // name through the parent.
                var popup = element.Parent.FindChild<Popup>("ConnectedServicesPopup");
                if (popup != null)
                {
                    popup.IsOpen = true;
                }
            }
        }

        private void SendToBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // Hovering opens the same popup that a click opens.
                var popup = element.Parent.FindChild<Popup>("ConnectedServicesPopup");
                if (popup != null)
                {
                    popup.IsOpen = true;
                }
            }
        }

        private void SendToBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            e.Handled = true;

            if (sender is FrameworkElement element)
            {
                var popup = element.Parent.FindChild<Popup>("ConnectedServicesPopup");
                if (popup != null)
                {
                    // Leaving the border closes the popup again.
                    popup.IsOpen = false;
                }
            }
        }

        private void StackPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseDown tunnels, so the recipients expand before any child element sees the
            // press.
            if (sender is StackPanel element)
            {
                var quotedMessageWrapper = element.DataContext as MelvimexQuotedMessageWrapper;
                quotedMessageWrapper.DisplayAllRecipients();
            }
        }

        private void UnRevokeMessage_Click(object sender, MouseButtonEventArgs e)
        {
            MessageWrapper messageWrapper = null;
            if (sender is FrameworkElement element)
            {
                ClosePopup(element);
                messageWrapper = element.DataContext as MessageWrapper;
            }
            else if (sender is Hyperlink hyperLink)
            {
                messageWrapper = hyperLink.DataContext as MessageWrapper;
            }

            // The confirmation is asked before the wrapper is checked; with no wrapper, a
            // confirmed answer does nothing.
            if (_melvimexUIController.ShowUnrevokeWarning())
            {
                messageWrapper?.ExpirRevokeDelete.UnRevoke();
            }
        }

        private void ViewReadingPaneButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink hyperLink)
            {
                // This link belongs to an event row, so it binds to EventWrapper instead of
                // MessageWrapper.
                if (hyperLink.DataContext is EventWrapper eventWrapper)
                {
                    eventWrapper.ShowMessageInfo();
                }
            }
        }

        private async void RelayToProofOfDeliveryReport(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                if (element.DataContext is MessageWrapper messageWrapper)
                {
                    // Awaited inside an async void handler.
                    await messageWrapper.ProofOfDelivery.RelayToShowProofOfDeliveryReport();
                }
            }
        }

        private void LogButtonClicked(string buttonId, IAccount account)
        {
            // Nothing is logged when the creator returns no event.
            var buttonClickedEvent = EventCreator.CreateButtonClickedEvent(buttonId, UserControlTrackingWrapper.GetTrackingData(buttonId)?.ControlName);
            if (buttonClickedEvent == null)
            {
                return;
            }

            // Tracking data is looked up again for each field; where it is missing, the screen id
            // and name are left null.
            var metadataContext = ContextCreator.CreateContextButtonClicked(new ButtonClickedEventContextualData()
            {
                InstanceId = SystemConfigurationFacade.CurrentValue.InstanceId,
                ScreenId = UserControlTrackingWrapper.GetTrackingData(buttonId)?.ScreenId,
                ScreenName = UserControlTrackingWrapper.GetTrackingData(buttonId)?.ScreenName,
                Account = account,
            });

            // The event is queued rather than sent at once. It is skipped when no analytics logger
            // is registered.
            MelvimexCore.Get<IAnalyticsLogger>()?.LogAnalyticsEventInQueue(buttonClickedEvent, buttonClickedEvent.GetSchema(), metadataContext, account?.AccountId);
        }

        private void OnDownloadAllClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (sender is Button button)
            {
                ClosePopup(button);

                if (button.DataContext is MessageWrapper messageWrapper)
                {
                    // This calls the wrapper's DownloadAll, a different path from
                    // Attachments.DownloadAttachments used by the other download handlers.
                    messageWrapper.DownloadAll();
                    LogButtonClicked(button.Uid, messageWrapper.Account);
                }
            }
        }
    }
}
