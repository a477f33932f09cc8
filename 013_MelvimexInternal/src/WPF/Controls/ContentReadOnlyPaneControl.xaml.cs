/*
 * Shows an incoming message's conversation as a read-only pane. The pane lists the conversation's
 * messages and events, its participants, and an animated details side pane. SetMessage is the
 * entry point: it moves the change-event subscriptions from the previous message to the new one
 * and resets the update state. It then schedules UpdateMessage, which rebuilds the Messages and
 * Participants collections from the conversation. UpdateMessage is rate-limited by
 * UpdateMessageThrottled, using _lastUpdateMessageRun and a System.Timers timer. A separate
 * one-shot threading timer flags loads that run too long. Button, mouse and keyboard handlers pass
 * actions on to the UI controller, the plugin caller, the session manager or the clipboard and
 * print helpers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MaterialDesignThemes.Wpf;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Communication;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Message.Processor.Contracts;
using Melvimex.Extensions.Logging;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Network.Model;
using Melvimex.Internal.Utils;
using Melvimex.Internal.Webapp;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using Melvimex.Messages;
using PropertyChangedEventArgs = Melvimex.Common.Model.PropertyChangedEventArgs;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ContentReadOnlyPaneControl.xaml
    /// </summary>
    public partial class ContentReadOnlyPaneControl : ContentHostedControl, INotifyPropertyChanged
    {
        // ReSharper disable once InconsistentNaming
        public readonly static DependencyProperty NetworkStateProperty =
            DependencyProperty.Register("NetworkState", typeof(NetworkState), typeof(ContentReadOnlyPaneControl),
                new PropertyMetadata());

        /// <summary>
        /// Delay in milliseconds (10 s) after SetMessage before CheckForLoadedMesage checks whether
        /// the pane is still loading.
        /// </summary>
        private const int CheckIfMessageIsLoadedInterval = 10000;
        /// <summary>
        /// Backing value for IsMessageDecrypted, whose setter also raises a change for
        /// NotLoggedInText.
        /// </summary>
        private bool _isMessageDecrypted;
        /// <summary>
        /// Cached result for ParticipantsWithIssues; UpdateMessage sets it to null so the getter
        /// rebuilds it for the current conversation.
        /// </summary>
        private IEnumerable<ConversationParticipant> _participantsWithIssues;
        /// <summary>
        /// Whether the details pane is open or opening; SetDetailsPane compares against it so a
        /// repeated request for the same state starts no animation.
        /// </summary>
        private bool _showDetailsPane;
        /// <summary>
        /// Time of the last UpdateMessage run that found all conversation data received;
        /// DateTime.MinValue means the next throttled call runs at once.
        /// </summary>
        private DateTime _lastUpdateMessageRun = DateTime.MinValue;
        /// <summary>
        /// Pending delayed update started by ResetUpdateMessageTimer; null when no retry is
        /// scheduled.
        /// </summary>
        private System.Timers.Timer _updateMessageTimer;
        /// <summary>
        /// One-shot timer that fires CheckForLoadedMesage once, CheckIfMessageIsLoadedInterval
        /// after a message is selected.
        /// </summary>
        private System.Threading.Timer _checkForLoadedMessageTimer;

        /// <summary>
        /// Bindable flag created in the constructor; nothing in this class sets its value.
        /// </summary>
        public NotifyWrapper<bool> BodyReplaced { get; }

        /// <summary>
        /// Display list of message and event wrappers in conversation order; UpdateMessage disposes
        /// and clears it before each rebuild.
        /// </summary>
        public ObservableCollection<ConversationItemWrapper> Messages { get; } = new ObservableCollection<ConversationItemWrapper>();
        /// <summary>
        /// Participant wrappers, rebuilt by SetupParticipants with the first conversation
        /// participant first and participants with issues next.
        /// </summary>
        public ObservableCollection<ParticipantWrapper> Participants { get; } = new ObservableCollection<ParticipantWrapper>();

        /// <summary>
        /// Tracks the connection state of the current message's account; SetMessage and
        /// HandleAccountChange pass it the account.
        /// </summary>
        public MelvimexConnectionStatus ConnectionStatus { get; }

        /// <summary>
        /// All wrappers are created before InitializeComponent because these get-only properties
        /// raise no change notification of their own. An exception anywhere in the constructor is
        /// logged and not rethrown, so the control can exist with some wrappers left null.
        /// </summary>
        public ContentReadOnlyPaneControl()
        {
            try
            {
                Message = new MelvimexIncomingMessageWrapper(Dispatcher);
                Message.ModelPropertyChanged += Message_PropertyChanged;

                EncryptedBody = new NotifyWrapper<bool>(Dispatcher);
                Loading = new NotifyWrapper<bool>(Dispatcher);
                IsLoadingTooLong = new NotifyWrapper<bool>(Dispatcher);
                ParticipantString = new NotifyWrapper<string>(Dispatcher);
                ParticipantCount = new NotifyWrapper<int>(Dispatcher);
                ConnectionStatus = new MelvimexConnectionStatus(Dispatcher);
                NetworkState = MelvimexCore.Get<NetworkState>();
                BodyReplaced = new NotifyWrapper<bool>(Dispatcher);
                IsMelvimexMessage = new NotifyWrapper<bool>(Dispatcher);
                DetailsPaneMode = new NotifyWrapper<EDetailsPaneMode>(Dispatcher);
                DetailsMessage = new NotifyWrapper<MessageWrapper>(Dispatcher);
                DetailsFile = new NotifyWrapper<MelvimexIncomingFileWrapper>(Dispatcher);
                ShowAllowExternalImagesPrompt = new NotifyWrapper<bool>(Dispatcher);
                ShowReplyForwardButtons = new NotifyWrapper<bool>(Dispatcher);

                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Message may itself be null here if its construction threw, because Message.Item
                // is read without a null check on Message.
                MelvimexCore.Get<ILogger>()?.LogException(ex, ELogLevel.Error, Message.Item?.Account);
            }
        }

        public NotifyWrapper<bool> IsMelvimexMessage { get; }

        public NotifyWrapper<EDetailsPaneMode> DetailsPaneMode { get; }

        public NotifyWrapper<MessageWrapper> DetailsMessage { get; }

        public NotifyWrapper<MelvimexIncomingFileWrapper> DetailsFile { get; }

        /// <summary>
        /// CLR wrapper over NetworkStateProperty; the constructor fills it from MelvimexCore.
        /// </summary>
        public NetworkState NetworkState
        {
            get => (NetworkState)GetValue(NetworkStateProperty);
            set => SetValue(NetworkStateProperty, value);
        }



        /// <summary>
        /// Selects the message to show. The same instance returns at once, so reselecting causes no
        /// reload. Subscriptions move before Message.Item is replaced, because
        /// SubscribeToPropertyChangedEvents reads Message.Item as the previous message. The pane is
        /// then marked as loading and the rebuild is queued on the dispatcher.
        /// </summary>
        public void SetMessage(IMelvimexIncomingMessage message, bool showReplyForwardButtons)
        {
            if (Message.Item == message)
            {
                return;
            }

            // A null message leaves the subscriptions on the previous message in place.
            SubscribeToPropertyChangedEvents(message);

            // Clearing the last-run time makes the queued UpdateMessageThrottled run immediately
            // instead of waiting up to 5 s from the previous message's update.
            ResetUpdateMessageRun();

            IsMelvimexMessage.Value = message?.IsMelvimexMessage ?? false;
            IsMessageDecrypted = message?.IsDecrypted ?? false;
            Loading.Value = true;
            IsLoadingTooLong.Value = false;

            // The as-cast gives null for any IMelvimexIncomingMessage that is not a
            // MelvimexIncomingMessage, so the pane then shows nothing.
            Message.Item = message as MelvimexIncomingMessage;
            ShowReplyForwardButtons.Value = showReplyForwardButtons;

            // The prompt shows only when the conversation has uncached external images and the
            // user has explicitly not allowed them; a null conversation gives false for both
            // tests.
            ShowAllowExternalImagesPrompt.Value = (Message?.Item?.Conversation?.ContainsNonCachedExternalImages == true) && (Message?.Item?.Conversation?.ExternalImagesAllowedByUser == false);

            //reset NotLoadFullMessage to false when selecting Message
            if (message?.Conversation?.NotLoadFullMessage == true)
            {
                message.Conversation.NotLoadFullMessage = false;
                message.Conversation.Refresh();
            }

            ConnectionStatus.SetAccount(message?.Account);
            // Queued rather than run inline, so the conversation mode, the rebuild and the closing
            // of the details pane happen after the current dispatcher work completes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DetailsPaneMode.Value = EDetailsPaneMode.Conversation;
                UpdateMessageThrottled();
                SetDetailsPane(false);
            }));

            // Restarts the 10 s slow-load check for the newly selected message.
            ResetLoadedMessageTimer();
        }

        public NotifyWrapper<bool> EncryptedBody { get; }
        /// <summary>
        /// True only when the MelvimexMain service exists and reports a test version.
        /// </summary>
        public bool IsTestVersion => MelvimexCore.Get<MelvimexMain>()?.IsTestVersion == true;
        public NotifyWrapper<bool> Loading { get; }
        public NotifyWrapper<bool> IsLoadingTooLong { get; }
        public MelvimexIncomingMessageWrapper Message { get; }
        public NotifyWrapper<int> ParticipantCount { get; }
        public NotifyWrapper<string> ParticipantString { get; }
        public NotifyWrapper<bool> ShowReplyForwardButtons { get; }
        
        /// <summary>
        /// Toggles the participant's ShowAccessCode and writes the access code into the TextBlock
        /// named AccessCodeTextBlock in the panel's name scope. Nothing happens if any of the three
        /// type checks fails.
        /// </summary>
        private void AccessCodeHidden_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel stackPanel && stackPanel.DataContext is ParticipantWrapper participantWrapper && stackPanel.FindName("AccessCodeTextBlock") is TextBlock textBlock)
            {
                participantWrapper.ShowAccessCode = !participantWrapper.ShowAccessCode;
                textBlock.Text = participantWrapper.AccessCode;
            }
        }

        private async void Button_Complete_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Opens profile editing for the account of the current message; the account may be
                // null when no message is selected.
                MelvimexCore.Get<WebappLauncher>().OpenEditProfile(Message?.Item?.Account);
            });
        }

        private void Button_Login_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                if (Message?.Item?.Account != null)
                {
                    // The explicit-logout flag is cleared before the interactive sign-in so the
                    // account is no longer marked as deliberately logged out.
                    MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(Message.Item.Account, false);
                    MelvimexCore.Get<ISessionManager>().SignInWithInteraction(Message.Item.Account, true);
                }
            });
        }

        /// <summary>
        /// Subtracts the distance from the current offset, so a positive distance scrolls up and a
        /// negative one scrolls down.
        /// </summary>
        private void ChangeVerticalOffset(ScrollViewer scrollViewer, double distanceToMove)
        {
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - distanceToMove);
        }

        /// <summary>
        /// Reacts only to eContainsNonCachedExternalImages: it recomputes the external-images
        /// prompt with the same rule as SetMessage and requests a throttled rebuild.
        /// </summary>
        private void Conversation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var nameChanged = e.ChangedProperty;
            switch (nameChanged)
            {
                case EPropertyChanged.eContainsNonCachedExternalImages:
                    ShowAllowExternalImagesPrompt.Value = (Message?.Item?.Conversation?.ContainsNonCachedExternalImages == true) && (Message?.Item?.Conversation?.ExternalImagesAllowedByUser == false);
                    UpdateMessageThrottled();
                    break;
            }
        }
        private void Copy_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is PackIcon packIcon && packIcon.DataContext is ParticipantWrapper participantWrapper)
            {
                // Copies the participant's challenge information to the clipboard.
                GeneralUtils.AddTextToClipboard(participantWrapper?.Item?.AccessRight?.ChallengeInformation);
            }
        }

        private void GetAccess_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Opens the access-right challenge for the current message's access.
                _melvimexUIController.ShowAccessRightChallange(Message.Item.Access);
            });
        }

        /// <summary>
        /// When the message's account is NotLoggedIn, the conversation is invalidated and the
        /// details pane is closed. The connection status is refreshed in every case, including when
        /// there is no message.
        /// </summary>
        private void HandleAccountChange()
        {
            if (Message?.Item != null &&
                Message?.Item?.Account?.ConnectionStatus == Melvimex.Internal.Models.ConnectionStatus.NotLoggedIn)
            {
                Message.Item.Conversation.Invalidate();
                SetDetailsPane(false);
            }

            ConnectionStatus.SetAccount(Message?.Item?.Account);
        }

        /// <summary>
        /// Handles changes on the message itself: an account change refreshes the decrypted state,
        /// and a subject change scrolls back to the selected message.
        /// </summary>
        private void IncomingMessage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var nameChanged = e.ChangedProperty;
            switch (nameChanged)
            {
                case EPropertyChanged.Account:
                    UpdateContentPane();
                    break;
                case EPropertyChanged.NotificationSubject:
                    SetHtmlToCorrectStartPoint();
                    break;
            }
        }

        private void UpdateContentPane()
        {
            IsMessageDecrypted = Message?.Item?.IsDecrypted == true;
        }

        /// <summary>
        /// Ctrl+F forwards all, Ctrl+Shift+R replies to all, and Ctrl+R replies to the selected
        /// message index. Other keys, or no Ctrl key, do nothing.
        /// </summary>
        private void KeyboardShortcuts(object sender, KeyEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    switch (e.Key)
                    {
                        case Key.F:
                            _melvimexPluginCaller.HandleForwardAll(Message.Item, Message.Item.MessageIndex);
                            break;
                        case Key.R:
                            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                            {
                                _melvimexPluginCaller.HandleReplyAll(Message.Item);
                            }
                            else
                            {
                                _melvimexPluginCaller.HandleReply(Message.Item, Message.Item.MessageIndex);
                            }

                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Wrapper-level changes to access, files, conversation or messages request a rebuild with
        /// a 1 ms minimum gap. That is effectively immediate unless a rebuild ran within the last
        /// millisecond. An account change goes to HandleAccountChange.
        /// </summary>
        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var nameChanged = e.ChangedProperty;
            switch (nameChanged)
            {
                case EPropertyChanged.Access:
                case EPropertyChanged.Files:
                case EPropertyChanged.eConversation:
                case EPropertyChanged.Messages:
                    // Queued on the dispatcher so several changes raised together are processed
                    // after the current work.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdateMessageThrottled(minimumMillisecondsBetweenUpdates: 1);
                    }));
                    break;

                case EPropertyChanged.Account:
                    HandleAccountChange();
                    break;
            }
        }

        private void MessagesControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // After displaying all messages, move the HTML back to the starting point. This is only called for the message (HTML) control.
            SetHtmlToCorrectStartPoint();
        }

        /// <summary>
        /// Only file info requests coming from a MessageWrapper with a file open the details pane
        /// in File mode.
        /// </summary>
        private void OnShowFileInfoEvent(object sender, MelvimexIncomingFileWrapper file)
        {
            if (sender is MessageWrapper && file != null)
            {
                DetailsFile.Value = file;
                DetailsPaneMode.Value = EDetailsPaneMode.File;
                SetDetailsPane(true);
            }
        }

        /// <summary>
        /// Shows the sending message's details in Message mode and opens the details pane.
        /// </summary>
        private void OnShowMessageInfoEvent(object sender, EventArgs e)
        {
            if (sender is MessageWrapper messageWrapper)
            {
                DetailsMessage.Value = messageWrapper;
                DetailsPaneMode.Value = EDetailsPaneMode.Message;
                SetDetailsPane(true);
            }
        }

        /// <summary>
        /// Used by EventWrapper subscriptions in SetupWrappersForDisplay. It shows the given
        /// message in Conversation mode, and a null wrapper leaves the pane unchanged.
        /// </summary>
        private void OnShowMessageInfoFromEventWrapperEvent(object sender, EventArgs e, MessageWrapper messageWrapper)
        {
            if (messageWrapper != null)
            {
                DetailsMessage.Value = messageWrapper;
                DetailsPaneMode.Value = EDetailsPaneMode.Conversation;
                SetDetailsPane(true);
            }
        }

        /// <summary>
        /// Dims to 40 % opacity the card whose participant email equals the conversation's
        /// canonical email address.
        /// </summary>
        private void RecipientCard_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Border recipientCard && recipientCard.DataContext is ParticipantWrapper participantWrapper)
            {
                if (participantWrapper?.Item?.Email == Message?.Item?.Conversation?.Email?.Canonical)
                {
                    recipientCard.Opacity = 0.4;
                }
            }
        }

        /// <summary>
        /// Moves 10 units per arrow key and one viewport height per page key. For example, with
        /// ActualHeight 400, PageDown passes -400 and the offset grows by 400. Any other key leaves
        /// the offset alone.
        /// </summary>
        private void ScrollViewer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            double verticalOffsetToMoveTo = 0;
            switch (e.Key)
            {
                case Key.Down:
                    verticalOffsetToMoveTo = -10;
                    break;

                case Key.Up:
                    verticalOffsetToMoveTo = 10;
                    break;

                case Key.PageDown:
                    verticalOffsetToMoveTo = -1 * scrollViewer.ActualHeight;
                    break;

                case Key.PageUp:
                    verticalOffsetToMoveTo = scrollViewer.ActualHeight;
                    break;
            }

            if (verticalOffsetToMoveTo != 0)
            {
                ChangeVerticalOffset(scrollViewer, verticalOffsetToMoveTo);
            }
        }

        /// <summary>
        /// Uses the raw wheel delta as the distance; a delta of 120 (wheel rolled away from the
        /// user) lowers the offset by 120.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            ChangeVerticalOffset(scrollViewer, e.Delta);
        }

        /// <summary>
        /// Animates the pane width over 0.2 s, from 0 to 350 to open or from 350 to 0 to close.
        /// Both directions start from a fixed value, so a toggle during a running animation jumps
        /// to that start width.
        /// </summary>
        private void SetDetailsPane(bool visible)
        {
            CallWrapper.WrapCall(() =>
            {
                if (_showDetailsPane != visible)
                {
                    _showDetailsPane = visible;
                    if (_showDetailsPane)
                    {
                        var animation = new DoubleAnimation
                        {
                            Duration = TimeSpan.FromSeconds(0.2),
                            EasingFunction = new PowerEase { EasingMode = EasingMode.EaseIn },
                            From = 0, To = 350
                        };
                        DetailsPane.BeginAnimation(WidthProperty, animation);
                    }
                    else
                    {
                        var animation = new DoubleAnimation
                        {
                            Duration = TimeSpan.FromSeconds(0.2),
                            EasingFunction = new PowerEase { EasingMode = EasingMode.EaseIn },
                            From = 350, To = 0
                        };
                        DetailsPane.BeginAnimation(WidthProperty, animation);
                    }
                }
            });
        }

        /// <summary>
        /// Scrolls the item list so the wrapper whose message Id equals the message's MessageIndex
        /// is in view. Nothing happens if no wrapper matches, if the index is past the generated
        /// items, or if no container has been created yet for that index.
        /// </summary>
        private void SetHtmlToCorrectStartPoint()
        {
            CallWrapper.WrapCall(() =>
            {
                if (Message?.Item != null)
                {
                    var indexNumber = Messages.IndexOf(w => w is MessageWrapper m && m.Message.Id == Message.Item.MessageIndex);
                    if ((indexNumber >= 0) && (MessagesControl.Items.Count > indexNumber))
                    {
                        var dependencyObject = MessagesControl.ItemContainerGenerator.ContainerFromIndex(indexNumber);
                        if (dependencyObject is ContentPresenter contentPresenter)
                        {
                            contentPresenter.BringIntoView();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Must run after SetupParticipants because it walks the Participants collection. For each
        /// participant it sets AllowVerificationUpdate. It then marks that participant's first
        /// Inaccessible event as the latest inaccessible one, and shows that event's details button
        /// only when updating is allowed.
        /// </summary>
        private void SetupEventWrappersForIssues(IEnumerable<ConversationItemWrapper> ew)
        {
            var eventsWrapped = ew.Cast<EventWrapper>();

            if (eventsWrapped != null && eventsWrapped.Any())
            {
                foreach (var participantWrapper in Participants)
                {
                    // Allowed only if the participant's access right can change and at least one
                    // event subject is an address for which the conversation account's
                    // ForEmailAddress returns true.
                    participantWrapper.AllowVerificationUpdate = participantWrapper?.Item?.AccessRight?.CanChangeAccessRight == true &&
                                                                 eventsWrapped.Any(e => Message.Item.Conversation.Account.ForEmailAddress(e.Event.Subject));

                    // The search needs the participant's access right to report a verification
                    // problem and an Inaccessible event originated by that participant's email.
                    var v = eventsWrapped?.FirstOrDefault(
                        x => x.Event.Originator == participantWrapper.Item.Email &&
                            participantWrapper.Item.AccessRight.VerificationProblem &&
                            x.Event.EventType == EConversationEventType.Inaccessible);

                    if (v != null)
                    {
                        v.ShowDetailsPaneButton = participantWrapper.AllowVerificationUpdate;
                        v.EventIsLatestInaccessible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the header text and count and rebuilds Participants. The count includes only
        /// participants whose Active value is set. For example, three participants with one Active
        /// value unset give a count of 2, while the joined text still lists all three emails.
        /// </summary>
        private void SetupParticipants()
        {
            ParticipantString.Value = string.Join(" & ",
               Message.Item.Conversation.Participants.Select(p => p.Email));
            ParticipantCount.Value = Message.Item.Conversation.Participants.Count(p => p.Active.HasValue);

            Participants.Clear();
            // Sorts the first conversation participant to the top, then participants with issues
            // ahead of the rest. With no participants the sort keys are never evaluated, so
            // FirstOrDefault is never dereferenced.
            Message.Item.Conversation.Participants.Select(p => new ParticipantWrapper(p, Message.Item.Account,
                Dispatcher, ParticipantsWithIssues.Contains(p)))
                .OrderByDescending(p => p.Item.Email == Message.Item.Conversation.Participants.FirstOrDefault().Email)
                .ThenByDescending(p => ParticipantsWithIssues.Contains(p.Item))
                .Map(Participants.Add);
        }

        /// <summary>
        /// Wires the info events of the new wrappers to this control, orders messages and events
        /// together, and appends them to Messages. It then copies the reply/forward setting to each
        /// wrapper and re-points DetailsMessage at the new wrapper with the same message Id.
        /// </summary>
        private void SetupWrappersForDisplay(IEnumerable<ConversationItemWrapper> mw,
            IEnumerable<ConversationItemWrapper> ew)
        {
            mw.Cast<MessageWrapper>().Map(m => m.ShowMessageInfoTriggered += OnShowMessageInfoEvent);
            mw.Cast<MessageWrapper>().Map(m => m.ShowFileInfoTriggered += OnShowFileInfoEvent);
            // Every event's info request shows the first message wrapper of this build, captured
            // by the closure.
            ew.Map(wrappedEvent => ((EventWrapper)wrappedEvent).ShowMessageInfoTriggered += delegate (
                object sender, EventArgs e)
            {
                OnShowMessageInfoFromEventWrapperEvent(sender, e, mw.FirstOrDefault() as MessageWrapper);
            });
            // OrderBy on a bool puts false first, so events whose ShowDetailsPaneButton is set go
            // after all other items. Within each group items are ordered by creation time. The
            // result is then passed with the account's ReverseMessageOrdering setting to
            // ConditionalReverse.
            mw.Concat(ew).ToList().OrderBy<ConversationItemWrapper, bool>(e =>
                        e is EventWrapper e2 && e2.ShowDetailsPaneButton)
                .ThenBy(w => w is MessageWrapper mw2 ? mw2.Message.Created : ((EventWrapper)w).Event.Created)
                .ConditionalReverse(Message.Item.Account.Settings.ReverseMessageOrdering.Value)
                .Map(Messages.Add);

            Messages.ToList().ForEach(m => m.ShowReplyForwardButtons = ShowReplyForwardButtons.Value);

            if (DetailsMessage?.Value != null)
            {
                // Becomes null when the previously shown message is no longer in the conversation.
                DetailsMessage.Value = mw.Cast<MessageWrapper>().FirstOrDefault(m => m.Message.Id == DetailsMessage.Value.Message.Id);
            }
        }

        private void Subject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;

                // The dialog starts with the current subject, and whatever it returns is stored as
                // the new subject.
                var result = _melvimexUIController.ShowInputMessageBox(Message.Item.NotificationSubject,
                    ResourceProvider.GetString("melvimexChangeTitleDialogTitle_Text"), ResourceProvider.GetString("melvimexChangeTitleDialogExplain_Text"), ResourceProvider.GetString("melvimexGeneralUIChangeButton_Content"));

                Message.Item.NotificationSubject = result;
            });
        }
        /// <summary>
        /// Moves the PropertyChanged handlers from the previous message and its conversation to the
        /// new ones. Any exception during unsubscription is swallowed so the new subscriptions are
        /// still made. A null message changes nothing.
        /// </summary>
        private void SubscribeToPropertyChangedEvents(IMelvimexIncomingMessage message)
        {
            if (message != null)
            {
                if (Message?.Item != null)
                {
                    try
                    {
                        IMelvimexIncomingMessage previousMessage = Message.Item;
                        previousMessage.PropertyChanged -= IncomingMessage_PropertyChanged;
                        if (previousMessage.Conversation != null)
                        {
                            previousMessage.Conversation.PropertyChanged -= Conversation_PropertyChanged;
                        }
                    }
                    catch
                    {
                    }
                }

                message.PropertyChanged += IncomingMessage_PropertyChanged;
                if (message.Conversation != null)
                {
                    message.Conversation.PropertyChanged += Conversation_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// With the pane closed, it opens in Conversation mode. With the pane open in another mode,
        /// only the mode switches to Conversation. With the pane open in Conversation mode, it
        /// closes.
        /// </summary>
        private void ToggleConversationDetails_Clicked(object sender, MouseButtonEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                if (!_showDetailsPane)
                {
                    DetailsPaneMode.Value = EDetailsPaneMode.Conversation;
                    SetDetailsPane(!_showDetailsPane);
                }
                else if (!DetailsPaneMode.Value.Equals(EDetailsPaneMode.Conversation))
                {
                    DetailsPaneMode.Value = EDetailsPaneMode.Conversation;
                }
                else
                {
                    SetDetailsPane(!_showDetailsPane);
                }
            });
        }
        /// <summary>
        /// Detaches ShowMessageInfoTriggered from message wrappers before disposing any wrapper; a
        /// null entry is skipped.
        /// </summary>
        private void TryDispose(IDisposable obj)
        {
            if (obj is MessageWrapper messageWrapper)
            {
                messageWrapper.ShowMessageInfoTriggered -= OnShowMessageInfoEvent;
            }

            obj?.Dispose();
        }

        /// <summary>
        /// When throttling is disabled in the system configuration, every call rebuilds. Otherwise
        /// a call rebuilds only if more than the minimum gap has passed since the last full run; if
        /// not, it restarts the timer for that gap. For example, with 5000 ms and a run 3 s ago, a
        /// 5 s timer starts, and its callback retries with 5000 ms against an 8 s gap and runs.
        /// Each new call in between restarts the timer.
        /// </summary>
        private void UpdateMessageThrottled(int minimumMillisecondsBetweenUpdates = 5000)
        {
            if (!SystemConfigurationFacade.CurrentValue.UseMessageUpdateThrottling)
            {
                RunUpdateMessageOnUiThread();
                return;
            }

            // Only update the message 5s after the previous thrown update.
            // In case more update are thrown these updates get cancelled.
            // Only in case of a longer periode of no new update we update the conversation.
            // For example if we show a message from a user who has no access yet, we are notified when the access is given. 
            // When the access is given we will place a new event in the conversation.
            // So on this moment we needs to refresh the pane to show the new information
            if ((DateTime.Now - _lastUpdateMessageRun).TotalMilliseconds > minimumMillisecondsBetweenUpdates)
            {
                MelvimexCore.Get<ILogger>()?.LogMessage("Updating message", ELogLevel.Info);
                RunUpdateMessageOnUiThread();
            }
            else
            {
                ResetUpdateMessageTimer(minimumMillisecondsBetweenUpdates);
            }
        }

        /// <summary>
        /// Replaces any pending timer with a new one of the given duration. Because it is
        /// restarted, only the last request in a burst fires.
        /// </summary>
        private void ResetUpdateMessageTimer(int timerDuration = 1000)
        {
            TryStopUpdateMessageTimer();
            _updateMessageTimer = new System.Timers.Timer(timerDuration);
            _updateMessageTimer.Elapsed += OnUpdateMessageTimer;
            _updateMessageTimer.Start();
        }

        /// <summary>
        /// The handler is detached and the field cleared so a stopped timer can no longer call
        /// back.
        /// </summary>
        private void TryStopUpdateMessageTimer()
        {
            if (_updateMessageTimer != null)
            {
                _updateMessageTimer.Stop();
                _updateMessageTimer.Elapsed -= OnUpdateMessageTimer;
                _updateMessageTimer = null;
            }
        }

        /// <summary>
        /// Stops any pending retry and clears the last-run time so the next throttled call runs at
        /// once.
        /// </summary>
        private void ResetUpdateMessageRun()
        {
            TryStopUpdateMessageTimer();
            _lastUpdateMessageRun = DateTime.MinValue;
        }



        /// <summary>
        /// Runs on a thread-pool thread, since it is raised by a System.Timers timer. It stops the
        /// timer and retries with the default 5000 ms gap; the actual rebuild is handed to the UI
        /// thread by RunUpdateMessageOnUiThread.
        /// </summary>
        private void OnUpdateMessageTimer(object sender, ElapsedEventArgs args)
        {
            MelvimexCore.Get<ILogger>()?.LogMessage("Timer for UpdateMessage hit; Recalling", ELogLevel.Info);

            TryStopUpdateMessageTimer();
            UpdateMessageThrottled();
        }

        private void RunUpdateMessageOnUiThread()
        {
            OnUIThread(UpdateMessage);
        }

        /// <summary>
        /// Disposes and clears the old wrappers, then rebuilds them only when the conversation
        /// reports all data received. Until then the list stays empty, Loading stays true and
        /// _lastUpdateMessageRun is unchanged, so a later call rebuilds without waiting.
        /// </summary>
        private void UpdateMessage()
        {
            try
            {
                try
                {
                    // Disposal failures are logged separately so the list is still cleared and
                    // rebuilt.
                    Messages.Map(TryDispose);
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>()?.LogException(ex, ELogLevel.Error, Message.Item?.Account);
                }

                Messages.Clear();
                // Cleared so ParticipantsWithIssues rebuilds its query for this conversation.
                _participantsWithIssues = null;

                if (Message?.Item == null)
                {
                    Loading.Value = false;
                    return;
                }

                Loading.Value = !Message.Item.Conversation.AllDataReceived;
                var message = Message?.Item;
                if (message.IsMelvimexMessage)
                {
                    if (message.Account != null)
                    {
                        message.Account.TutorialCheck(Tutorials.IncomingMessage);
                    }
                }

                if (Message.Item.Conversation.AllDataReceived)
                {
                    //do not invoke UpdateMessage for a minimum of 5000ms after the last message has ended.
                    _lastUpdateMessageRun = DateTime.Now;

                    // The conversation goes through the pre-render processor before the wrappers
                    // are built from its messages and events.
                    MelvimexCore.Get<IConversationPreRenderProcessor>().Process(Message.Item.Conversation);

                    var messageWrappers = message.Conversation.Messages.Select(m => new MessageWrapper(Dispatcher, m, message)).Cast<ConversationItemWrapper>().ToList();
                    var eventWrappers = message.Conversation.Events.Select(e => new EventWrapper(Dispatcher, e)).Cast<ConversationItemWrapper>().ToList();

                    SetupParticipants();
                    // We need the participants (wrappers), so call this after SetupParticipants
                    SetupEventWrappersForIssues(eventWrappers);

                    SetupWrappersForDisplay(messageWrappers, eventWrappers);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>()?.LogException(ex, ELogLevel.Error, Message.Item?.Account);
            }
            finally
            {
                // Loading is forced off when there is no message, the account is not logged in,
                // the message is not a Melvimex message, or access lacks full access. A null
                // Access gives null == false, which is false, so Loading is then left as set
                // above.
                if (Message.Item == null || Message.Item.Account?.IsLoggedIn != true ||
                    Message.Item.IsMelvimexMessage == false || Message.Item.Access?.FullAccess == false)
                {
                    Loading.Value = false;
                }
            }
        }

        private void Validation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement fe && fe.DataContext is ParticipantWrapper participantWrapper)
            {
                // Opens the recipient 2FA dialog only for participants that
                // SetupEventWrappersForIssues marked as updatable.
                if (participantWrapper.AllowVerificationUpdate)
                {
                    _melvimexUIController.ShowRecipient2FADialog(Message.Item.Conversation, participantWrapper);
                }
            }
        }

        /// <summary>
        /// The old timer is disposed first so a check for a previously selected message cannot
        /// fire. The period is Timeout.Infinite, so the new timer fires once.
        /// </summary>
        private void ResetLoadedMessageTimer()
        {
            if (_checkForLoadedMessageTimer != null)
            {
                _checkForLoadedMessageTimer.Dispose();
                _checkForLoadedMessageTimer = null;
            }

            _checkForLoadedMessageTimer = new System.Threading.Timer(CheckForLoadedMesage, null, CheckIfMessageIsLoadedInterval, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread 10 s after selection and raises the too-long flag if
        /// loading has not finished.
        /// </summary>
        private void CheckForLoadedMesage(object state)
        {
            if (Loading.Value)
            {
                IsLoadingTooLong.Value = true;
            }
        }

        /// <summary>
        /// Clears the too-long flag and retries: a conversation with Access gets CertainChange, one
        /// without gets RetrieveConversation.
        /// </summary>
        private void PackIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsLoadingTooLong.Value = false;
            if (Message.Item.Conversation.Access != null)
            {
                Message.Item.Conversation.CertainChange();
            }
            else
            {
                Message.Item.Conversation.RetrieveConversation();
            }
        }

        /// <summary>
        /// Setting also raises a change for NotLoggedInText, whose wording depends on this value.
        /// </summary>
        public bool IsMessageDecrypted
        {
            get => _isMessageDecrypted;
            set
            {
                _isMessageDecrypted = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(NotLoggedInText));
            }
        }

        /// <summary>
        /// Participants with a verification problem who originated an Inaccessible event. Only the
        /// LINQ query is cached, not its result, so each enumeration re-reads the conversation's
        /// participants and events.
        /// </summary>
        public IEnumerable<ConversationParticipant> ParticipantsWithIssues
        {
            get
            {
                if (_participantsWithIssues == null)
                {
                    _participantsWithIssues = Message.Item.Conversation.Participants.Where(p => p.AccessRight?.VerificationProblem == true && Message.Item.Conversation.Events.Any(e => e.EventType == EConversationEventType.Inaccessible && e.Originator == p.Email));
                }
                return _participantsWithIssues;
            }
        }
        public NotifyWrapper<bool> ShowAllowExternalImagesPrompt { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public string TestVersionMessage =>
            MelvimexCore.Get<MelvimexMain>()?.TestVersionMessage;

        private void Button_ShowReadingPane_Click(object sender, RoutedEventArgs e)
        {
            _melvimexUIController.ShowReadingPane();
        }

        /// <summary>
        /// Formats the resource text with the current account's email address; it requires a
        /// message with an account.
        /// </summary>
        public string TextWhenNoMelvimexAccounts => string.Format(ResourceProvider.GetString("melvimexMessageReadInfoPaneNoMelvimexAccounts_Caption"),
                Message.Item.Account.EmailAddress);

        /// <summary>
        /// Uses the sent-message text when the user sent the message and the received-message text
        /// otherwise, each with the account email. A local-copy note is appended when the message
        /// is decrypted.
        /// </summary>
        public string NotLoggedInText => (Message.Item?.IsSentByUser == true
        ? string.Format(ResourceProvider.GetString("melvimexNotificationSecureSentEmail_Text"), Message.Item?.Account?.EmailAddress)
        : string.Format(ResourceProvider.GetString("melvimexNotificationSecureEmail_Text"), Message.Item?.Account?.EmailAddress)) +
            (IsMessageDecrypted ? (" " + string.Format(ResourceProvider.GetString("melvimexNotificationSecureEmailLocalCopy_Text"))) : "");

        
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        // the buttons
        private void OnRefreshClick(object sender, RoutedEventArgs e)
        {
            // A conversation without Access is retrieved again, otherwise it is refreshed; the
            // pane then requests a rebuild with the default 5 s gap.
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                if (Message?.Item?.Conversation != null)
                {
                    if (Message.Item.Conversation.Access == null)
                    {
                        Message.Item.Conversation.RetrieveConversation();
                    }
                    else
                    {
                        Message.Item.Conversation.Refresh();
                    }

                    UpdateMessageThrottled();
                }
            });
        }

        private void OnReplyAllClick(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                // The popup is closed before the reply-all action starts.
                MenuPopUp.IsOpen = false;
                _melvimexPluginCaller.HandleReplyAll(Message.Item);
            });
        }

        private void OnDotsMenuClick(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;

                // Display links to other actions
                if (sender is Button button)
                {
                    // Looks up the popup named MenuPopUp from the button's parent and opens it if
                    // one is found.
                    var menuPopUp = Utils.Utils.FindChild<Popup>(button.Parent, "MenuPopUp");
                    if (menuPopUp != null)
                    {
                        menuPopUp.IsOpen = true;
                    }
                }
            });
        }

        private void OnHideDetailsClick(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Closes the details pane; nothing animates if it is already closed.
                SetDetailsPane(false);
            });
        }

        private void OnForwardClick(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                MenuPopUp.IsOpen = false;
                // Forwards the whole conversation from the selected message index and closes the
                // menu first.
                _melvimexPluginCaller.HandleForwardAll(Message.Item, Message.Item.MessageIndex);
            });
        }

        private void OnReplyCLick(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                MenuPopUp.IsOpen = false;
                // Replies to the selected message index after closing the menu.
                _melvimexPluginCaller.HandleReply(Message.Item, Message.Item.MessageIndex);
            });
        }

        private void Print_MouseLeftUpButton(object sender, RoutedEventArgs e)
        {
            // The handler marks the event handled and closes the menu inside the wrapped lambda,
            // before the awaited print. The work after the await runs after this handler has
            // returned.
            CallWrapper.WrapCall(async () =>
            {
                e.Handled = true;
                MenuPopUp.IsOpen = false;
                // Renders the full conversation with an attachment list. The file name is the
                // conversation subject plus ".pdf", and the configuration decides whether printing
                // goes to PDF.
                var htmlText = Message.Item.GetMessageHtml(
                    doFullConversation: true, showAttachmentList: true
                );
                var fileName = Message.Item.Conversation.Subject + ".pdf";

                await PrintAndPdfUtils.PrintHtmlAsync(htmlText, fileName, true, SystemConfigurationFacade.CurrentValue.PrintMessageAsPdf);
            });
        }

        private void Copy_MouseLeftUpButton(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                MenuPopUp.IsOpen = false;
                e.Handled = true;
                // Copies the same full-conversation HTML as printing, with the footer hidden, to
                // the clipboard as HTML.
                var htmlText = Message.Item.GetMessageHtml(doFullConversation: true, hideFooter: true, showAttachmentList: true);

                GeneralUtils.AddHTMLToClipboard(htmlText);
            });
        }
    }
}
