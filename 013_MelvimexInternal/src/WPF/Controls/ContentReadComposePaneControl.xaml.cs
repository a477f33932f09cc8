/*
 * Code-behind for a pane that lists the conversation messages of an incoming message while a reply
 * or forward is composed, with per-message forward selection and a select-all state. SetMessage
 * stores the composed message and rebuilds ForwardMessages through UpdateMessage. Which messages
 * appear depends on whether the conversation is a quote and whether forward-all is on. Changes to
 * the quoted message ids recount the selection in IndividualCheckboxChanged, and
 * AllMessagesSelected writes its value back through SetForwardAllOnOrOff, so the two stay in step.
 * The NotifyWrapper values are created on the control's dispatcher so XAML can bind to them.
 */
using System;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Common.Extensions;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;

using Melvimex.Internal.WPF.Controls;

namespace Melvimex.Internal.WPF.Controls
{
    public partial class ContentReadComposePaneControl
    {
        public NotifyWrapper<bool> AllMessagesSelected { get; }

        public NotifyWrapper<bool> IsForwardAll { get; }

        public MelvimexIncomingMessageWrapper Message { get; }

        /// <summary>
        /// Number of messages that can be forwarded; it is set only in the reply-quote forward-all
        /// branch and compared with the selected count to decide the select-all state.
        /// </summary>
        public long MessageCounter { get; set;}

        public ObservableCollection<ConversationItemWrapper> ForwardMessages { get; } = new ObservableCollection<ConversationItemWrapper>();

        public NotifyWrapper<long> MessagesSelected { get; }

        public NotifyWrapper<string> MessagesSelectedAndCounter { get; }

        /// <summary>
        /// Composed message whose conversation drives the list; UpdateMessage subscribes to it and
        /// SetMessage unsubscribes from it when it is replaced.
        /// </summary>
        private IMelvimexMessageOutlookEmail _realMessage = null;
        /// <summary>
        /// Stays true until the first UpdateMessage, so the first SetMessage always rebuilds, even
        /// when the incoming message has not changed (for example both null).
        /// </summary>
        private bool _newLoaded = true;

        public ContentReadComposePaneControl()
        {
            try
            {
                // The wrappers and handlers are created before InitializeComponent so the XAML
                // bindings find them in place.
                Message = new MelvimexIncomingMessageWrapper(Dispatcher);
                Message.ModelPropertyChanged += Message_PropertyChanged;

                IsForwardAll = new NotifyWrapper<bool>(Dispatcher, default);

                MessagesSelected = new NotifyWrapper<long>(Dispatcher, default);

                AllMessagesSelected = new NotifyWrapper<bool>(Dispatcher, default);

                MessagesSelectedAndCounter = new NotifyWrapper<string>(Dispatcher, default);

                AllMessagesSelected.PropertyChanged += AllMessagesSelected_PropertyChanged;

                InitializeComponent();
            }
            catch (Exception e)
            {
                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(e, account: Message.Item?.Account);
            }
        }

        public void SetMessage(IMelvimexMessageOutlookEmail message)
        {
            // The swap, unsubscribe and rebuild all run on the dispatcher thread. The new message
            // is only subscribed inside UpdateMessage, and only when both it and the incoming
            // message are non-null.
            OnUIThread(() =>
            {
                var previousMessage = _realMessage;
                _realMessage = message;
                if (previousMessage != null && previousMessage != message)
                {
                    previousMessage.PropertyChanged -= RealMessage_PropertyChanged;
                }
                var incomingMessage = message?.Conversation?.IncomingMessage;
                // A second call with the same composed message and the same incoming message,
                // after the first load, skips the rebuild.
                if (_newLoaded || incomingMessage != Message.Item || previousMessage != _realMessage)
                {
                    // The as cast yields null if the conversation's incoming message is not a
                    // MelvimexIncomingMessage, which leaves the list empty.
                    Message.Item = incomingMessage as MelvimexIncomingMessage;
                    UpdateMessage();
                }
            });
        }

        private static void TryDispose(IDisposable obj)
        {
            obj?.Dispose();
        }

        private void AllMessagesSelected_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Writes back only when the select-all state disagrees with the counts. Example: with
            // MessageCounter 5 and 5 quoted ids, unchecking calls SetForwardAllOnOrOff(false).
            // When IndividualCheckboxChanged sets the value to match the counts, neither condition
            // holds, so there is no feedback loop.
            if ((!AllMessagesSelected.Value && MessageCounter == _realMessage.Conversation.QuotedMessageIds.Count())
                || (AllMessagesSelected.Value && MessageCounter != _realMessage.Conversation.QuotedMessageIds.Count()))
            {
                //Make sure that the selection based cacluation is executed (checking all message selection is off and thus the forward all counter calculation is off and the forward single selection calculation is on)
                _realMessage.Conversation.SetForwardAllOnOrOff(AllMessagesSelected.Value);
            }
        }

        private string FormatNumberOfMessagesSelectedString()
        {
            // Fills the localized template's placeholders, e.g. 3 selected of 5 puts "3" into
            // {{MessagesSelected}} and "5" into {{MessageCounter}}.
            return ResourceProvider.GetString("melvimexForwardAllMsgCounterPartOne_Text", true)
                          .Replace("{{MessagesSelected}}", MessagesSelected.Value.ToString())
                          .Replace("{{MessageCounter}}", MessageCounter.ToString());
        }

        private void IndividualCheckboxChanged()
        {
            // The number of quoted ids is taken as the selected count; select-all is true only
            // when it equals MessageCounter.
            MessagesSelected.Value = _realMessage.Conversation.QuotedMessageIds.Count();

            var selectAllChecked = MessagesSelected.Value == MessageCounter;
            AllMessagesSelected.Value = selectAllChecked;

            MessagesSelectedAndCounter.Value = FormatNumberOfMessagesSelectedString();
        }

        private void Message_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e)
        {
            switch (e.ChangedProperty)
            {
                // Only contact, account id, status and reply-flag changes rebuild the list, and
                // that rebuild is marshalled through OnUIThread.
                case EPropertyChanged.Contact:
                case EPropertyChanged.AccountId:
                case EPropertyChanged.Status:
                case EPropertyChanged.IsReply:
                    OnUIThread(UpdateMessage);
                    break;
            }
        }

        private void RealMessage_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e)
        {
            switch (e.ChangedProperty)
            {
                // Runs the recount directly on the raising thread rather than through OnUIThread.
                case EPropertyChanged.MelvimexMessageConversation_QuotedMessageIds:
                    IndividualCheckboxChanged();
                    break;
            }
        }

        private void UpdateMessage()
        {
            try
            {
                _newLoaded = false;
                var incomingMessage = Message.Item;
                // Old wrappers are disposed before the list is cleared. If either the incoming or
                // the composed message is null, the list stays empty.
                ForwardMessages.Map(TryDispose);
                ForwardMessages.Clear();

                if (incomingMessage != null && _realMessage != null)
                {
                    //Always listen to changes because forward all request can be made in the message itself
                    IsForwardAll.Value = _realMessage.Conversation.IsForwardAll;
                    // Removing before adding leaves a single subscription however many times
                    // UpdateMessage runs.
                    _realMessage.PropertyChanged -= RealMessage_PropertyChanged;
                    _realMessage.PropertyChanged += RealMessage_PropertyChanged;

                    // Three of the four quote/forward-all combinations fill the list. A non-quote
                    // with forward-all on leaves it empty.
                    if (_realMessage.Conversation.IsQuote && !IsForwardAll.Value)
                    {
                        //Reply quote - forward single
                        incomingMessage.Conversation.Messages.Where(m => _realMessage.Conversation.QuotedMessageIds.Contains(m.Id)).Map(m => ForwardMessages.Add(new ForwardMessageWrapper(Dispatcher, m, incomingMessage, _realMessage)));
                        //Display Forward checkboxes as checked if IsForwardSingle = true (user has switch between Reply and Forward using the Forward button in the toolbar)
                        ForwardMessages.Cast<ForwardMessageWrapper>().Map(fw => fw.IsForward = _realMessage.Conversation.IsForwardSingle);
                    }
                    else if (!_realMessage.Conversation.IsQuote && !IsForwardAll.Value)
                    {
                        //Forwarded quote - forward single
                        var orderedMessages = incomingMessage.Conversation.Messages.Select(m => new ForwardMessageWrapper(Dispatcher, m, incomingMessage, _realMessage)).Cast<ConversationItemWrapper>().ToList();
                        // The list is reversed when the account's ReverseMessageOrdering setting
                        // is true.
                        orderedMessages.ConditionalReverse(_realMessage.Account.Settings.ReverseMessageOrdering.Value).Map(ForwardMessages.Add);

                        //Display Forward checkboxes as unchecked since we're not replying
                        ForwardMessages.Cast<ForwardMessageWrapper>().Map(fw => fw.IsForward = false);
                    }
                    else if (_realMessage.Conversation.IsQuote && IsForwardAll.Value)
                    {
                        //Reply quote - forward all
                        var orderedMessages = incomingMessage.Conversation.Messages
                            .Where(m => !m.Revoked) //Exclude revoked messages.
                            .Select(m => new ForwardMessageWrapper(Dispatcher, m, incomingMessage, _realMessage))
                            .Cast<ConversationItemWrapper>()
                            .ToList();
                        orderedMessages.ConditionalReverse(_realMessage.Account.Settings.ReverseMessageOrdering.Value).Map(ForwardMessages.Add);

                        // Revoked messages are excluded, so 6 messages with one revoked gives a
                        // counter of 5.
                        MessageCounter = orderedMessages.Count;
                        
                        //If forward all is on by default (forward only), enable calculated selection of individual messages as well
                        if (!_realMessage.Conversation.QuotedMessageIds.Any())
                        {
                            _realMessage.Conversation.SetForwardAllOnOrOff(true);
                        }

                        IndividualCheckboxChanged();

                        ForwardMessages.Cast<ForwardMessageWrapper>().Map(fw => fw.IsForward = true);
                    }

                    // Looks for the wrapper whose message id equals the incoming message's
                    // MessageIndex. If no container has been generated for that index yet,
                    // ContainerFromIndex returns null and nothing scrolls.
                    var messageToCenterIndex = ForwardMessages.IndexOf(w => w is ForwardMessageWrapper && ((ForwardMessageWrapper)w).Message.Id == incomingMessage.MessageIndex);
                    if (messageToCenterIndex > -1 && MessagesControl.Items.Count > messageToCenterIndex)
                    {
                        (MessagesControl.ItemContainerGenerator.ContainerFromIndex(messageToCenterIndex) as System.Windows.Controls.ContentPresenter)?.BringIntoView();
                    }
                }
            }
            catch (Exception e)
            {
                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(e, account: Message.Item?.Account);
            }
        }
    }
}
