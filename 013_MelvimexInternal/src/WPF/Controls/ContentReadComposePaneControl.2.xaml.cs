/*
 * Pane control that lists an incoming conversation's messages for forwarding, next to the email
 * set through SetMessage, which holds the forward choices. SetMessage runs on the UI thread, swaps
 * in the email and picks its conversation's incoming message. UpdateMessage then rebuilds
 * ForwardMessages in one of three modes: quoted subset, full list or forward-all. In forward-all
 * mode, ForwardAllSwitched on the email recounts the quoted IDs, and toggling AllMessagesSelected
 * pushes the choice back to the conversation. The notify wrappers are tied to this control's
 * dispatcher.
 */
using DateTimeExtensions;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.WPF.Wrappers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Controls;
using Melvimex.Localization.Provider;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;

namespace Melvimex.Internal.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ContentReadComposePaneControl.xaml
    /// </summary>
    public partial class ContentReadComposePaneControl : ContentHostedControl
    {
        /// <summary>
        /// Backs ForwardMessages; entries are disposed before the list is cleared on each rebuild.
        /// </summary>
        private readonly ObservableCollection<ConversationItemWrapper> _messages = new ObservableCollection<ConversationItemWrapper>();
        private readonly NotifyWrapper<bool> _allMessagesSelected;
        private readonly NotifyWrapper<bool> _isForwardAll;
        private readonly MelvimexIncomingMessageWrapper _message;
        private readonly NotifyWrapper<long> _messagesSelected;
        private readonly NotifyWrapper<string> _messagesSelectedAndCounter;
        /// <summary>
        /// The email given to SetMessage; UpdateMessage subscribes to its PropertyChanged, and
        /// SetMessage unsubscribes it when another email replaces it.
        /// </summary>
        private IMelvimexMessageOutlookEmail _realMessage;
        /// <summary>
        /// True until the first UpdateMessage, so the first SetMessage rebuilds even when the
        /// objects seem unchanged.
        /// </summary>
        private bool _newLoaded = true;

        public NotifyWrapper<bool> AllMessagesSelected
        {
            get => _allMessagesSelected;
        }

        public ObservableCollection<ConversationItemWrapper> ForwardMessages
        {
            get => _messages;
        }

        public NotifyWrapper<bool> IsForwardAll
        {
            get => _isForwardAll;
        }

        public MelvimexIncomingMessageWrapper Message
        {
            get => _message;
        }
        /// <summary>
        /// In forward-all mode, the number of non-revoked messages listed; compared with the quoted
        /// ID count to decide whether all are selected.
        /// </summary>
        public long MessageCounter { get; set; }

        public NotifyWrapper<long> MessagesSelected
        {
            get => _messagesSelected;
        }

        public NotifyWrapper<string> MessagesSelectedAndCounter
        {
            get => _messagesSelectedAndCounter;
        }

        public ContentReadComposePaneControl()
        {
            try
            {
                _message = new MelvimexIncomingMessageWrapper(Dispatcher);
                _message.ModelPropertyChanged += Message_PropertyChanged;

                _isForwardAll = new NotifyWrapper<bool>(Dispatcher);
                _messagesSelected = new NotifyWrapper<long>(Dispatcher);
                _allMessagesSelected = new NotifyWrapper<bool>(Dispatcher);
                _messagesSelectedAndCounter = new NotifyWrapper<string>(Dispatcher);
                // Toggling the select-all value pushes it to the conversation through
                // AllMessagesSelected_PropertyChanged.
                _allMessagesSelected.PropertyChanged += AllMessagesSelected_PropertyChanged;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, account: _message.Item?.Account);
            }
        }

        public void SetMessage(IMelvimexMessageOutlookEmail message)
        {
            OnUIThread(() =>
            {
                var oldRealMessage = _realMessage;
                _realMessage = message;
                // The old email is unsubscribed only when it differs from the new one;
                // UpdateMessage subscribes the current one.
                if (oldRealMessage != null && oldRealMessage != message)
                {
                    oldRealMessage.PropertyChanged -= RealMessage_PropertyChanged;
                }

                // A null email or conversation gives a null incoming message, and UpdateMessage
                // then only clears the list.
                var includedMessage = message?.Conversation == null ? null : message.Conversation.IncomingMessage;

                // Rebuilds on first load or when the incoming message or the email instance
                // changed; a repeat call with the same objects does nothing.
                if (_newLoaded || !ReferenceEquals(includedMessage, Message.Item) || !ReferenceEquals(oldRealMessage, _realMessage))
                {
                    // A value that is not a MelvimexIncomingMessage becomes null through the
                    // as-cast.
                    Message.Item = includedMessage as MelvimexIncomingMessage;

                    UpdateMessage();
                }
            });
        }

        private static void TryDispose(IDisposable obj)
        {
            if (obj != null)
            {
                obj.Dispose();
            }
        }

        private void AllMessagesSelected_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Writes to the conversation only when the checkbox and the quoted count disagree.
            // With MessageCounter 5, unchecking while 5 IDs are quoted turns all off, and checking
            // while 3 are quoted turns all on. When IndividualCheckboxChanged sets the value to
            // match the count, nothing is written back.
            if ((!AllMessagesSelected.Value && MessageCounter == _realMessage.Conversation.QuotedMessageIds.Count()) || (AllMessagesSelected.Value && MessageCounter != _realMessage.Conversation.QuotedMessageIds.Count()))
            {
                _realMessage.Conversation.SetForwardAllOnOrOff(AllMessagesSelected.Value);
            }
        }

        private string FormatNumberOfMessagesSelectedString()
        {
            // Fills the localized template's {{MessagesSelected}} and {{MessageCounter}}
            // placeholders, for example with 3 and 5.
            return ResourceProvider.GetString("melvimexForwardAllMsgCounterPartOne_Text").Replace("{{MessagesSelected}}", MessagesSelected.Value.ToString()).Replace("{{MessageCounter}}", MessageCounter.ToString());
        }

        private void IndividualCheckboxChanged()
        {
            // The selection count is the number of quoted message IDs; all counts as selected only
            // when that equals MessageCounter.
            MessagesSelected.Value = _realMessage.Conversation.QuotedMessageIds.Count();
            bool containsAll = MessagesSelected.Value == MessageCounter;
            AllMessagesSelected.Value = containsAll;
            MessagesSelectedAndCounter.Value = FormatNumberOfMessagesSelectedString();
        }

        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these four changes on the incoming message rebuild the list; any other change
            // is ignored.
            switch (e.ChangedProperty)
            {
                case EPropertyChanged.IsDecrypted:
                case EPropertyChanged.Timestamp:
                case EPropertyChanged.Attachment:
                case EPropertyChanged.Message:

                    OnUIThread(UpdateMessage);
                    break;
            }
        }

        private void RealMessage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.ChangedProperty)
            {
                // Recounts the selection on whatever thread raised the event, without going
                // through OnUIThread.
                case EPropertyChanged.ForwardAllSwitched:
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
                // TryDispose skips null entries, so every wrapper that is present is disposed
                // before Clear drops it.
                ForwardMessages.Map(TryDispose);
                ForwardMessages.Clear();

                if (incomingMessage != null && _realMessage != null)
                {
                    IsForwardAll.Value = _realMessage.Conversation.IsForwardAll;
                    // The handler is removed before it is added, so repeated updates subscribe the
                    // message once; SetMessage removes it from a replaced message.
                    _realMessage.PropertyChanged -= RealMessage_PropertyChanged;
                    _realMessage.PropertyChanged += RealMessage_PropertyChanged;

                    // Quote without forward-all: lists only the messages whose IDs are quoted, all
                    // marked for forwarding when IsForwardSingle is set.
                    if (_realMessage.Conversation.IsQuote && !IsForwardAll.Value)
                    {
                        incomingMessage.Conversation.Messages
                            .Where(m => _realMessage.Conversation.QuotedMessageIds.Contains(m.Id))
                            .Map(m => ForwardMessages.Add(new ForwardMessageWrapper(this.Dispatcher, m, incomingMessage, _realMessage)));
                        ForwardMessages.Cast<ForwardMessageWrapper>()
                            .Map(fw => fw.IsForward = _realMessage.Conversation.IsForwardSingle ? true : false);
                    }
                    else if (!_realMessage.Conversation.IsQuote && !IsForwardAll.Value)
                    {
                        // Neither quote nor forward-all: lists every message, ordered by
                        // ConditionalReverse with the account's ReverseMessageOrdering, none
                        // marked for forwarding. Forward-all without a quote matches no branch and
                        // leaves the list empty.
                        var messages = new Collection<ConversationItemWrapper>(
                            incomingMessage.Conversation.Messages.Select(m => new ForwardMessageWrapper(this.Dispatcher, m, incomingMessage, _realMessage)).Cast<ConversationItemWrapper>().ToList());
                        messages.ConditionalReverse(_realMessage.Account.Settings.ReverseMessageOrdering.Value).Map(ForwardMessages.Add);
                        ForwardMessages.Cast<ForwardMessageWrapper>()
                            .Map(fw => fw.IsForward = false);
                    }
                    else if (_realMessage.Conversation.IsQuote && IsForwardAll.Value)
                    {
                        // Forward-all: revoked messages are left out, and MessageCounter becomes
                        // the count of the rest.
                        var messages = new Collection<ConversationItemWrapper>(
                            incomingMessage.Conversation.Messages.Where(m => m.Revoked == false).Select(m => new ForwardMessageWrapper(this.Dispatcher, m, incomingMessage, _realMessage)).Cast<ConversationItemWrapper>().ToList());
                        messages.ConditionalReverse(_realMessage.Account.Settings.ReverseMessageOrdering.Value).Map(ForwardMessages.Add);

                        MessageCounter = messages.Count();

                        // With no IDs quoted yet, forward-all starts with every message selected.
                        if (!_realMessage.Conversation.QuotedMessageIds.Any())
                        {
                            _realMessage.Conversation.SetForwardAllOnOrOff(true);
                        }

                        // Runs after MessageCounter is set so the selection flag and label compare
                        // against the new count.
                        IndividualCheckboxChanged();

                        ForwardMessages.Cast<ForwardMessageWrapper>()
                            .Map(fw => fw.IsForward = true);
                    }

                    // Finds the wrapper whose message ID equals the incoming message's
                    // MessageIndex and scrolls it into view. The item-count check keeps the index
                    // within the items control, and a container not yet generated gives null and
                    // is skipped.
                    int index = ForwardMessages.IndexOf(w => w is ForwardMessageWrapper forwardMessageWrapper && forwardMessageWrapper.Message.Id == incomingMessage.MessageIndex);
                    if (index > -1 && MessagesControl.Items.Count > index)
                    {
                        var lastItem = MessagesControl.ItemContainerGenerator.ContainerFromIndex(index) as ContentPresenter;
                        lastItem?.BringIntoView();
                    }
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, account: _message.Item?.Account);
            }
        }
    }
}
