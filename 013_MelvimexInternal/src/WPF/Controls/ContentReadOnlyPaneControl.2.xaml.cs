/*
 * Shows one incoming message's conversation in a read-only pane. SetMessage attaches to the
 * message and its conversation, resets the status flags and schedules a rebuild. Rebuild requests
 * go through UpdateMessageThrottled, which either runs UpdateMessage at once or defers it on a
 * System.Timers.Timer until a minimum gap since the last full rebuild (_lastUpdateMessageRun) has
 * passed. UpdateMessage disposes and clears the Messages list and, once the conversation reports
 * all data received, wraps its messages and events, builds the participant list, marks
 * verification issues and orders the items. A one-shot System.Threading.Timer raises
 * IsLoadingTooLong if Loading is still set ten seconds after SetMessage, and a side details pane
 * slides between widths 0 and 350 to show conversation, message or file details.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MaterialDesignThemes.Wpf;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Core.Message.Processor.Contracts;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Network.Model;
using Melvimex.Internal.Utils;
using Melvimex.Internal.Webapp;
using Melvimex.Internal.WPF.Utils;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using Melvimex.Messages;
using PropertyChangedEventArgs = Melvimex.Common.Model.PropertyChangedEventArgs;

namespace Melvimex.Internal.WPF.Controls {
	/// <summary>
	/// Interaction logic for ContentReadOnlyPaneControl.xaml
	/// </summary>
	public partial class ContentReadOnlyPaneControl : ContentHostedControl, INotifyPropertyChanged {
		/// <summary>
		/// Delay in milliseconds (10 s) before CheckForLoadedMesage runs after each SetMessage; the
		/// timer fires once per reset.
		/// </summary>
		private const int CheckIfMessageIsLoadedInterval = 10000;

		/// <summary>
		/// Items shown in the conversation list; UpdateMessage disposes every entry and rebuilds
		/// the whole collection on each run.
		/// </summary>
		private readonly ObservableCollection<ConversationItemWrapper> _messages = new ObservableCollection<ConversationItemWrapper>();
		private readonly ObservableCollection<ParticipantWrapper> _participants = new ObservableCollection<ParticipantWrapper>();
		private readonly NotifyWrapper<bool> _bodyReplaced;
		/// <summary>
		/// Follows the current message's account; it is re-pointed by SetMessage and by
		/// HandleAccountChange.
		/// </summary>
		private readonly MelvimexConnectionStatus _connectionStatus;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Time of the last UpdateMessage that found all data received; DateTime.MinValue makes the
		/// next throttled call run at once because the elapsed time is then huge.
		/// </summary>
		private DateTime _lastUpdateMessageRun = DateTime.MinValue;

		private readonly NotifyWrapper<bool> _isMelvimexMessage;
		private readonly NotifyWrapper<EDetailsPaneMode> _detailsPaneMode;
		private readonly NotifyWrapper<MessageWrapper> _detailsMessage;
		private readonly NotifyWrapper<MelvimexIncomingFileWrapper> _detailsFile;
		private readonly NotifyWrapper<bool> _encryptedBody;
		/// <summary>
		/// Backing field kept so the setter can also raise a change for NotLoggedInText, which
		/// depends on it.
		/// </summary>
		private bool _isMessageDecrypted;
		private readonly NotifyWrapper<bool> _loading;
		private readonly NotifyWrapper<bool> _isLoadingTooLong;
		private readonly MelvimexIncomingMessageWrapper _message;
		private readonly NotifyWrapper<int> _participantCount;
		private readonly NotifyWrapper<string> _participantString;
		private readonly NotifyWrapper<bool> _showReplyForwardButtons;

		public static readonly DependencyProperty NetworkStateProperty =
				DependencyProperty.Register("NetworkState", typeof(Melvimex.Internal.Network.Model.NetworkState), typeof(ContentReadOnlyPaneControl));

		/// <summary>
		/// Cache for ParticipantsWithIssues; UpdateMessage sets it back to null so each rebuild
		/// starts fresh.
		/// </summary>
		private IEnumerable<ConversationParticipant> _participantsWithIssues;

		/// <summary>
		/// Whether the details pane is open (or animating open); SetDetailsPane compares against it
		/// and only animates on a real change.
		/// </summary>
		private bool _showDetailsPane = false;

		/// <summary>
		/// Every wrapper is bound to this control's Dispatcher. An exception anywhere in the block
		/// is logged and not rethrown, so fields assigned after the failing line remain null.
		/// </summary>
		public ContentReadOnlyPaneControl() {
			try {
				this._message = new MelvimexIncomingMessageWrapper(Dispatcher);
				// Changes on the wrapped model are routed to Message_PropertyChanged, which
				// schedules updates or handles account changes.
				this._message.ModelPropertyChanged += this.Message_PropertyChanged;
				this._encryptedBody = new NotifyWrapper<bool>(Dispatcher);
				this._loading = new NotifyWrapper<bool>(Dispatcher);
				this._isLoadingTooLong = new NotifyWrapper<bool>(Dispatcher);
				this._participantString = new NotifyWrapper<string>(Dispatcher);
				this._participantCount = new NotifyWrapper<int>(Dispatcher);
				this._connectionStatus = new MelvimexConnectionStatus(Dispatcher);
				// Read once from the core registry; the value is not refreshed later by this code.
				this.NetworkState = MelvimexCore.Get<NetworkState>();
				this._bodyReplaced = new NotifyWrapper<bool>(Dispatcher);
				this._isMelvimexMessage = new NotifyWrapper<bool>(Dispatcher);
				this._detailsPaneMode = new NotifyWrapper<EDetailsPaneMode>(Dispatcher);
				this._detailsMessage = new NotifyWrapper<MessageWrapper>(Dispatcher);
				this._detailsFile = new NotifyWrapper<MelvimexIncomingFileWrapper>(Dispatcher);
				this.ShowAllowExternalImagesPrompt = new NotifyWrapper<bool>(Dispatcher);
				this._showReplyForwardButtons = new NotifyWrapper<bool>(Dispatcher);
				// Runs after all wrappers exist so the XAML bindings find non-null objects.
				this.InitializeComponent();
			} catch (Exception ex) {
				MelvimexCore.Get<ILogger>()?.LogException(ex, ELogLevel.Error, this._message.Item?.Account);
			}
		}

		#region DependencyProperties

		public NotifyWrapper<bool> BodyReplaced {
			get { return this._bodyReplaced; }
		}

		public MelvimexConnectionStatus ConnectionStatus {
			get { return this._connectionStatus; }
		}

		public NetworkState NetworkState {
			get { return (NetworkState)GetValue(NetworkStateProperty); }
			set { SetValue(NetworkStateProperty, value); }
		}

		public NotifyWrapper<MelvimexIncomingFileWrapper> DetailsFile {
			get {
				return this._detailsFile;
			}
		}

		public NotifyWrapper<MessageWrapper> DetailsMessage {
			get {
				return this._detailsMessage;
			}
		}

		public NotifyWrapper<EDetailsPaneMode> DetailsPaneMode {
			get {
				return this._detailsPaneMode;
			}
		}

		public NotifyWrapper<bool> EncryptedBody {
			get {
				return this._encryptedBody;
			}
		}

		/// <summary>
		/// False when no MelvimexMain is registered.
		/// </summary>
		public bool IsTestVersion => MelvimexCore.Get<MelvimexMain>()?.IsTestVersion ?? false;

		public NotifyWrapper<bool> IsMelvimexMessage {
			get {
				return this._isMelvimexMessage;
			}
		}

		public NotifyWrapper<bool> Loading {
			get {
				return this._loading;
			}
		}

		public NotifyWrapper<bool> IsLoadingTooLong {
			get {
				return this._isLoadingTooLong;
			}
		}

		public MelvimexIncomingMessageWrapper Message {
			get {
				return this._message;
			}
		}

		public ObservableCollection<ConversationItemWrapper> Messages {
			get {
				return this._messages;
			}
		}

		public NotifyWrapper<int> ParticipantCount {
			get {
				return this._participantCount;
			}
		}

		public ObservableCollection<ParticipantWrapper> Participants {
			get {
				return this._participants;
			}
		}

		public NotifyWrapper<string> ParticipantString {
			get {
				return this._participantString;
			}
		}

		public NotifyWrapper<bool> ShowReplyForwardButtons {
			get {
				return this._showReplyForwardButtons;
			}
		}

		/// <summary>
		/// Raising NotLoggedInText too keeps the bound text in step, since it appends the
		/// local-copy sentence only while this is true.
		/// </summary>
		public bool IsMessageDecrypted {
			get => this._isMessageDecrypted;
			set {
				this._isMessageDecrypted = value;
				this.OnPropertyChanged();
				this.OnPropertyChanged(nameof(this.NotLoggedInText));
			}
		}

		public IEnumerable<ConversationParticipant> ParticipantsWithIssues {
			get {
				// Selects participants whose access right reports a verification problem and who
				// originated at least one VerificationMethodDowngrade event. The stored value is a
				// deferred query, so each enumeration re-evaluates it against the conversation's
				// current data.
				if (this._participantsWithIssues == null) {
					this._participantsWithIssues =
						this.Message.Item.Conversation.Participants
							.Where(p => (p.AccessRight?.VerificationProblem ?? false) &&
								this.Message.Item.Conversation.Events
									.Any(e => e.EventType == EConversationEventType.VerificationMethodDowngrade && e.Originator == p.Email));
				}
				return this._participantsWithIssues;
			}
		}

		/// <summary>
		/// Set from SetMessage and on conversation Loaded: true only when the conversation has
		/// non-cached external images and ExternalImagesAllowedByUser is exactly false (null does
		/// not count).
		/// </summary>
		public NotifyWrapper<bool> ShowAllowExternalImagesPrompt {
			get;
			protected set;
		}

		public string TestVersionMessage => MelvimexCore.Get<MelvimexMain>()?.TestVersionMessage;

		public string TextWhenNoMelvimexAccounts {
			// Inserts the account's email into the localized caption; it needs Message.Item and
			// its Account to be set.
			get => string.Format(ResourceProvider.GetString("melvimexMessageReadInfoPaneNoMelvimexAccounts_Caption"), this.Message.Item.Account.EmailAddress);
		}

		public string NotLoggedInText {
			get {
				// Chooses the sent-by-user or received variant of the notice; a missing message or
				// flag counts as received.
				string message = this.Message.Item?.IsSentByUser ?? false ? string.Format(ResourceProvider.GetString("melvimexNotificationSecureSentEmail_Text"), this.Message.Item?.Account?.EmailAddress) : string.Format(ResourceProvider.GetString("melvimexNotificationSecureEmail_Text"), this.Message.Item?.Account?.EmailAddress);

				if (this.IsMessageDecrypted) {
					message += " " + string.Format(ResourceProvider.GetString("melvimexNotificationSecureEmailLocalCopy_Text"));
				}
				return message;
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Switches the pane to another message; passing the instance already shown returns without
		/// resetting anything.
		/// </summary>
		public void SetMessage(IMelvimexIncomingMessage message, bool showReplyForwardButtons) {

			if (this.Message.Item == message) {
				return;
			}

			// Must run before Message.Item is replaced, because it detaches the handlers from the
			// item still stored there.
			this.SubscribeToPropertyChangedEvents(message);
			// Clearing the last-run time lets the first update for the new message run immediately
			// instead of waiting out a gap left by the previous message.
			this.ResetUpdateMessageRun();
			this.IsMelvimexMessage.Value = message?.IsMelvimexMessage ?? false;
			this.IsMessageDecrypted = message?.IsDecrypted ?? false;
			this.Loading.Value = true;
			this.IsLoadingTooLong.Value = false;
			// The cast gives null for IMelvimexIncomingMessage implementations that are not
			// MelvimexIncomingMessage, and UpdateMessage then just clears Loading.
			this.Message.Item = message as MelvimexIncomingMessage;
			this._showReplyForwardButtons.Value = showReplyForwardButtons;
			this.ShowAllowExternalImagesPrompt.Value = (this.Message?.Item?.Conversation?.ContainsNonCachedExternalImages ?? false) && this.Message?.Item?.Conversation?.ExternalImagesAllowedByUser == false;

			//signify that complete message should be loaded
			if (message?.Conversation?.NotLoadFullMessage == true) {
				// The flag is cleared before Refresh so the refresh asks for the complete message.
				message.Conversation.NotLoadFullMessage = false;
				message.Conversation.Refresh();
			}

			this.ConnectionStatus.SetAccount(message?.Account);
			//set the flyouts to an initial state
			this.Dispatcher.BeginInvoke(new Action(() => {
				this.DetailsPaneMode.Value = EDetailsPaneMode.Conversation;
				this.UpdateMessageThrottled(5000);
				this.SetDetailsPane(false);
			}));


			// Restarts the 10-second watchdog for the new message.
			this.ResetLoadedMessageTimer();
		}
		#endregion

		#region EventHandlers

		/// <summary>
		/// Flips the participant's access-code visibility and writes the code into the template's
		/// AccessCodeTextBlock; any other sender or context is ignored.
		/// </summary>
		private void AccessCodeHidden_MouseDown(object sender, MouseButtonEventArgs e) {
			if (sender is StackPanel stackPanel) {
				if (stackPanel.DataContext is ParticipantWrapper participant) {
					if (stackPanel.FindName("AccessCodeTextBlock") is TextBlock textBlock) {
						participant.ShowAccessCode = !participant.ShowAccessCode;
						textBlock.Text = participant.AccessCode;
					}
				}
			}
		}

		private async void Button_Complete_Click(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(() => {
				MelvimexCore.Get<WebappLauncher>().OpenEditProfile(this.Message?.Item?.Account);
			});
		}

		/// <summary>
		/// Clears the account's explicit-logout status before starting an interactive sign-in;
		/// without an account nothing happens.
		/// </summary>
		private void Button_Login_Click(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(() => {
				if (Message?.Item?.Account != null) {
					MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(Message.Item.Account, false);
					MelvimexCore.Get<ISessionManager>().SignInWithInteraction(Message.Item.Account);
				}
			});
		}

		/// <summary>
		/// Subtracts the distance, so positive values scroll up: offset 100 and distance 10 gives
		/// 90.
		/// </summary>
		private void ChangeVerticalOffset(ScrollViewer scrollViewer, double distanceToMove) {
			scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - distanceToMove);
		}

		/// <summary>
		/// Only Loaded is handled: the image prompt is recomputed and a rebuild is requested with a
		/// 5 s minimum gap.
		/// </summary>
		private void Conversation_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch (e.ChangedProperty) {
				case EPropertyChanged.Loaded:
					this.ShowAllowExternalImagesPrompt.Value = (this.Message?.Item?.Conversation?.ContainsNonCachedExternalImages ?? false) && this.Message?.Item?.Conversation?.ExternalImagesAllowedByUser == false;
					this.UpdateMessageThrottled(5000);
					return;
			}
		}

		private void Copy_PreviewMouseDown(object sender, MouseButtonEventArgs e) {

			if (sender is PackIcon ico) {
				if (ico.DataContext is ParticipantWrapper participant) {
					// Copies the participant's challenge information to the clipboard.
					GeneralUtils.AddTextToClipboard(participant?.Item?.AccessRight?.ChallengeInformation);
				}
			}
		}

		private void GetAccess_Button_Click(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(() => {
				this._melvimexUIController.ShowAccessRightChallange(this.Message.Item.Access);
			});
		}

		/// <summary>
		/// A logged-in account invalidates the conversation and closes the details pane; the
		/// connection status is re-pointed to the account in every case.
		/// </summary>
		private void HandleAccountChange() {
			if (this.Message?.Item != null) {
				var status = this.Message?.Item?.Account?.ConnectionStatus;
				if (status.HasValue) {
					if (status.Value == Melvimex.Internal.Models.ConnectionStatus.LoggedIn) {
						this.Message.Item.Conversation.Invalidate();
						this.SetDetailsPane(false);
					}
				}
			}

			this.ConnectionStatus.SetAccount(this.Message?.Item?.Account);
		}

		/// <summary>
		/// Subscribed on the message itself: an account change refreshes IsMessageDecrypted and a
		/// decryption change scrolls the current message into view.
		/// </summary>
		private void IncomingMessage_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch (e.ChangedProperty) {
				case EPropertyChanged.Account:
					this.UpdateContentPane();
					break;
				case EPropertyChanged.IsDecrypted:
					this.SetHtmlToCorrectStartPoint();
					break;
				default:
					break;
			}
		}

		private void UpdateContentPane() {
			this.IsMessageDecrypted = this.Message?.Item?.IsDecrypted ?? false;
		}

		private void KeyboardShortcuts(object sender, KeyEventArgs e) {
			CallWrapper.WrapCall(() => {
				// Ctrl+F forwards all, Ctrl+R replies, Ctrl+Shift+R replies to all; forward and
				// reply pass the message index, reply-all does not.
				if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) {

					switch (e.Key) {
						case Key.F:
							this._melvimexPluginCaller.HandleForwardAll(this.Message.Item, this.Message.Item.MessageIndex);
							break;
						case Key.R:
							if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
								this._melvimexPluginCaller.HandleReplyAll(this.Message.Item);
							} else {
								this._melvimexPluginCaller.HandleReply(this.Message.Item, this.Message.Item.MessageIndex);
							}
							break;
					}
				}
			});
		}

		private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch (e.ChangedProperty) {
				case EPropertyChanged.Conversation:
				case EPropertyChanged.NotificationSubject:
				case EPropertyChanged.IsSent:
				case EPropertyChanged.Access:
					// A 1 ms minimum gap makes these changes rebuild almost at once, unless a full
					// rebuild happened within the last millisecond, in which case a 1 ms timer
					// retries.
					this.Dispatcher.BeginInvoke(new Action(
						() => this.UpdateMessageThrottled(1)));
					break;
				case EPropertyChanged.Account:
					this.HandleAccountChange();
					break;
				default:
					break;

			}
		}

		private void MessagesControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			this.SetHtmlToCorrectStartPoint();
		}

		private void OnShowFileInfoEvent(object sender, MelvimexIncomingFileWrapper file) {

			// Ignored unless raised by a MessageWrapper with a non-null file.
			if (sender is MessageWrapper && file != null) {
				this.DetailsFile.Value = file;
				this.DetailsPaneMode.Value = EDetailsPaneMode.File;
				this.SetDetailsPane(true);
			}
		}

		private void OnShowMessageInfoEvent(object sender, EventArgs e) {
			if (sender is MessageWrapper wrappedMessage) {
				this.DetailsMessage.Value = wrappedMessage;
				this.DetailsPaneMode.Value = EDetailsPaneMode.Message;
				this.SetDetailsPane(true);
			}
		}

		/// <summary>
		/// Requests from event items show the first message wrapper, and they use Conversation mode
		/// rather than Message mode.
		/// </summary>
		private void OnShowMessageInfoFromEventWrapperEvent(object sender, EventArgs e, MessageWrapper messageWrapper) {
			if (messageWrapper != null) {
				this.DetailsMessage.Value = messageWrapper;
				this.DetailsPaneMode.Value = EDetailsPaneMode.Conversation;
				this.SetDetailsPane(true);
			}
		}

		private void RecipientCard_Loaded(object sender, RoutedEventArgs e) {
			if (sender is Border border) {
				if (border.DataContext is ParticipantWrapper destination) {
					// Dims (opacity 0.4) the card of the participant whose email equals the
					// conversation's canonical email.
					if (destination?.Item?.Email == this.Message?.Item?.Conversation?.Email?.Canonical) {
						border.Opacity = 0.4;
					}
				}
			}
		}

		private void ScrollViewer_PreviewKeyDown(object sender, KeyEventArgs e) {
			ScrollViewer scrollViewer = sender as ScrollViewer;
			double distanceToMove = 0;

			// Arrows move 10 units and page keys one viewport height; with ChangeVerticalOffset,
			// Down gives -10 and so raises the offset by 10. Other keys leave the distance 0 and
			// pass through untouched.
			switch (e.Key) {
				case Key.Down:
					distanceToMove = -10;
					break;
				case Key.Up:
					distanceToMove = 10;
					break;
				case Key.PageDown:
					distanceToMove = -scrollViewer.ActualHeight;
					break;
				case Key.PageUp:
					distanceToMove = scrollViewer.ActualHeight;
					break;
			}

			if (distanceToMove != 0) {
				this.ChangeVerticalOffset(scrollViewer, distanceToMove);
			}
		}

		private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
			ScrollViewer scrollViewer = sender as ScrollViewer;
			// The wheel delta is used as pixels: one notch up (+120) lowers the offset by 120. The
			// event is not marked handled.
			this.ChangeVerticalOffset(scrollViewer, e.Delta);
		}

		private void SetDetailsPane(bool visible) {
			CallWrapper.WrapCall(() => {

				// Only an actual change in visibility starts an animation; repeated calls with the
				// same value do nothing.
				if (this._showDetailsPane != visible) {

					this._showDetailsPane = visible;


					if (this._showDetailsPane) {
						// Both directions run 0.2 s with ease-in and start from a fixed value, so
						// the width always animates across the full 0 to 350 range.
						var animation = new DoubleAnimation {
							From = 0,
							To = 350,
							Duration = TimeSpan.FromSeconds(0.2),
							EasingFunction = new PowerEase {
								EasingMode = EasingMode.EaseIn
							}
						};

						this.DetailsPane.BeginAnimation(WidthProperty, animation);
					} else {
						var animation = new DoubleAnimation {
							From = 350,
							To = 0,
							Duration = TimeSpan.FromSeconds(0.2),
							EasingFunction = new PowerEase {
								EasingMode = EasingMode.EaseIn
							}
						};

						this.DetailsPane.BeginAnimation(WidthProperty, animation);

					}
				}
			});
		}

		private void SetHtmlToCorrectStartPoint() {
			CallWrapper.WrapCall(() => {
				if (this.Message?.Item != null) {
					// Looks for the wrapper whose message Id equals the item's MessageIndex. If
					// its container has not been generated yet, ContainerFromIndex gives null and
					// nothing scrolls.
					int idx = this.Messages.IndexOf((w) => (w is MessageWrapper) && ((MessageWrapper)w).Message.Id == this.Message.Item.MessageIndex);
					if (idx >= 0) {
						if (this.MessagesControl.Items.Count > idx) {
							DependencyObject so = this.MessagesControl.ItemContainerGenerator.ContainerFromIndex(idx);
							if (so is ContentPresenter item) {
								item.BringIntoView();
							}
						}
					}
				}
			});
		}

		/// <summary>
		/// Every item in the list is cast to EventWrapper.
		/// </summary>
		private void SetupEventWrappersForIssues(IEnumerable<ConversationItemWrapper> ew) {
			var eventWrappers = ew.Cast<EventWrapper>();
			if (eventWrappers != null && eventWrappers.Any()) {
				foreach (ParticipantWrapper participant in this.Participants) {
					// The second condition checks whether any event's subject is an address of the
					// conversation's account; it is the same for every participant.
					participant.AllowVerificationUpdate = (participant?.Item?.AccessRight?.CanChangeAccessRight ?? false) &&
						eventWrappers.Any(e => this.Message.Item.Conversation.Account.ForEmailAddress(e.Event.Subject));
					// The participant's own downgrade event, when the participant has a
					// verification problem, gets the details button and is marked as the latest
					// inaccessible one; SetupWrappersForDisplay later sorts on that button flag.
					EventWrapper issueEvent =
						eventWrappers.FirstOrDefault(x => (x.Event.Originator == participant.Item.Email)
															&& participant.Item.AccessRight.VerificationProblem
															&& (x.Event.EventType == EConversationEventType.VerificationMethodDowngrade));
					if (issueEvent != null) {
						issueEvent.ShowDetailsPaneButton = participant.AllowVerificationUpdate;
						issueEvent.EventIsLatestInaccessible = true;
					}
				}
			}
		}

		private void SetupParticipants() {
			// Joins all participant emails with " & " (for example "a@x & b@y"), while the count
			// includes only participants whose Active value is non-null.
			this.ParticipantString.Value = string.Join(" & ", this.Message.Item.Conversation.Participants.Select(p => p.Email));
			this.ParticipantCount.Value = this.Message.Item.Conversation.Participants.Count(p => p.Active != null);
			this.Participants.Clear();
			// The conversation's first participant goes to the top, then participants with issues;
			// the rest keep their order because LINQ ordering is stable.
			this.Message.Item.Conversation.Participants
				.Select(p => new ParticipantWrapper(p, this.Message.Item.Account, this.Dispatcher, this.ParticipantsWithIssues.Contains(p)))
				.OrderByDescending(p => p.Item.Email == this.Message.Item.Conversation.Participants.FirstOrDefault().Email)
				.ThenByDescending(p => this.ParticipantsWithIssues.Contains(p.Item))
				.Map(this.Participants.Add);
		}

		private void SetupWrappersForDisplay(IEnumerable<ConversationItemWrapper> mw, IEnumerable<ConversationItemWrapper> ew) {
			// Each new message wrapper gets its message-info and file-info handlers attached.
			mw.Cast<MessageWrapper>().Map(m => {
				m.ShowMessageInfoTriggered += this.OnShowMessageInfoEvent;
			});

			mw.Cast<MessageWrapper>().Map(m => {
				m.ShowFileInfoTriggered += this.OnShowFileInfoEvent;
			});

			// Every event wrapper opens the first message wrapper when it asks for message info.
			ew.Map(wrappedEvent => {
				((EventWrapper)wrappedEvent).ShowMessageInfoTriggered += (sender, e) => {
					this.OnShowMessageInfoFromEventWrapperEvent(sender, e, (MessageWrapper)mw.FirstOrDefault());
				};
			});

			// Items without the details button come first (false sorts before true), then by
			// creation time, and the whole list is reversed when the account setting asks for it.
			// Example: messages at 10:00 and 10:05 and a flagged event at 09:00 give 10:00, 10:05,
			// event; reversed they give event, 10:05, 10:00.
			mw.Concat(ew).ToList().OrderBy(e => e is EventWrapper eventWrapper && eventWrapper.ShowDetailsPaneButton).
			ThenBy(w => w is MessageWrapper messageWrapper ? messageWrapper.Message.Created : ((EventWrapper)w).Event.Created).
			ConditionalReverse(this.Message.Item.Account.Settings.ReverseMessageOrdering.Value).Map(this.Messages.Add);

			this.Messages.ToList().ForEach(m => m.ShowReplyForwardButtons = this._showReplyForwardButtons.Value);
			// Re-points the details pane to the new wrapper with the same message Id, or to null
			// if that message is no longer present.
			if (this.DetailsMessage?.Value != null) {
				this.DetailsMessage.Value = mw.Cast<MessageWrapper>().FirstOrDefault(m => m.Message.Id == this.DetailsMessage.Value.Message.Id);
			}
		}

		private void Subject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			CallWrapper.WrapCall(() => {
				e.Handled = true;
				// The input box is prefilled with the current subject, and its result is written
				// back as the new subject.
				var res = this._melvimexUIController.ShowInputMessageBox(this.Message.Item.NotificationSubject,
					ResourceProvider.GetString("melvimexChangeTitleDialogTitle_Text"),
					ResourceProvider.GetString("melvimexChangeTitleDialogExplain_Text"),
					ResourceProvider.GetString("melvimexGeneralUIChangeButton_Content"));
				this.Message.Item.NotificationSubject = res;
			});
		}

		/// <summary>
		/// Detaches from the previous item and its conversation before attaching to the new ones,
		/// so old objects no longer drive this pane. Exceptions while detaching are swallowed, and
		/// a null message changes no subscriptions.
		/// </summary>
		private void SubscribeToPropertyChangedEvents(IMelvimexIncomingMessage message) {
			if (message != null) {

				if (this.Message?.Item != null) {
					try {
						((IMelvimexBase)this.Message.Item).PropertyChanged -= this.IncomingMessage_PropertyChanged;
						if (this.Message.Item.Conversation != null) {
							((IMelvimexBase)this.Message.Item.Conversation).PropertyChanged -= this.Conversation_PropertyChanged;
						}
					} catch { }
				}

				((IMelvimexBase)message).PropertyChanged += this.IncomingMessage_PropertyChanged;
				if (message.Conversation != null) {
					((IMelvimexBase)message.Conversation).PropertyChanged += this.Conversation_PropertyChanged;
				}
			}
		}

		private void ToggleConversationDetails_Clicked(object sender, MouseButtonEventArgs e) {
			CallWrapper.WrapCall(() => {
				// Closed opens in Conversation mode; open in another mode switches to Conversation
				// and stays open; open in Conversation closes.
				if (!this._showDetailsPane) {
					this.DetailsPaneMode.Value = EDetailsPaneMode.Conversation;
					this.SetDetailsPane(!this._showDetailsPane);
				} else if (this.DetailsPaneMode.Value != EDetailsPaneMode.Conversation) {
					this.DetailsPaneMode.Value = EDetailsPaneMode.Conversation;
				} else {
					this.SetDetailsPane(!this._showDetailsPane);
				}
			});
		}

		/// <summary>
		/// Detaches the message-info handler before disposing; null input is tolerated.
		/// </summary>
		private void TryDispose(IDisposable obj) {
			if (obj is MessageWrapper message) {
				message.ShowMessageInfoTriggered -= this.OnShowMessageInfoEvent;
			}
			obj?.Dispose();
		}
		#endregion

		#region Updating messages
		/// <summary>
		/// With throttling off in the configuration the rebuild always runs at once. Otherwise it
		/// runs if more than the minimum gap has passed since the last full rebuild; if not, a
		/// timer of that length is (re)started. Example: rebuild at t=0 and a call at t=2 s with
		/// 5000 start a 5 s timer, whose tick at t=7 s finds 7 s &gt; 5 s and runs the rebuild.
		/// </summary>
		private void UpdateMessageThrottled(int minimumMillisecondsBetweenUpdates = 5000) {
			if (!SystemConfigurationFacade.CurrentValue.UseMessageUpdateThrottling) {
				this.RunUpdateMessageOnUiThread();
				return;
			}

			if ((DateTime.Now - _lastUpdateMessageRun).TotalMilliseconds > minimumMillisecondsBetweenUpdates) {
				MelvimexCore.Get<ILogger>()?.LogMessage("Updating message");
				this.RunUpdateMessageOnUiThread();
			} else {
				this.ResetUpdateMessageTimer(minimumMillisecondsBetweenUpdates);
			}
		}

		private void ResetUpdateMessageTimer(int timerDuration = 1000) {

			// Dropping the old timer first keeps at most one pending retry, so each new call
			// within the gap pushes the retry back.
			this.TryStopUpdateMessageTimer();

			this._updateMessageTimer = new System.Timers.Timer(timerDuration);
			this._updateMessageTimer.Elapsed += this.OnUpdateMessageTimer;
			this._updateMessageTimer.Start();
		}

		private void TryStopUpdateMessageTimer() {

			if (this._updateMessageTimer != null) {
				this._updateMessageTimer.Stop();
				this._updateMessageTimer.Elapsed -= this.OnUpdateMessageTimer;
				this._updateMessageTimer = null;
			}
		}

		/// <summary>
		/// Cancels any pending retry and marks the rebuild as never run.
		/// </summary>
		private void ResetUpdateMessageRun() {

			this.TryStopUpdateMessageTimer();

			this._lastUpdateMessageRun = DateTime.MinValue;
		}

		private System.Timers.Timer _updateMessageTimer;
		/// <summary>
		/// Runs on a timer thread; the timer is stopped on its first tick and the throttle check is
		/// repeated with a 5 s gap.
		/// </summary>
		private void OnUpdateMessageTimer(object sender, ElapsedEventArgs args) {
			MelvimexCore.Get<ILogger>()?.LogMessage("Timer for UpdateMessage hit; Recalling");

			this.TryStopUpdateMessageTimer();

			this.UpdateMessageThrottled(5000);
		}

		private void RunUpdateMessageOnUiThread() {
			this.OnUIThread(this.UpdateMessage);
		}

		/// <summary>
		/// Each run starts by disposing and clearing the current list, so a message whose data is
		/// still incomplete shows no items until a later run.
		/// </summary>
		private void UpdateMessage() {

			try {
				try {
					this.Messages.Map(this.TryDispose);
				} catch (Exception ex) {
					MelvimexCore.Get<ILogger>()?.LogException(ex, ELogLevel.Error, this._message.Item?.Account);
				}

				this.Messages.Clear();
				this._participantsWithIssues = null;
				MelvimexIncomingMessage message = this.Message?.Item;

				// No message: nothing to show, so loading ends.
				if (message == null) {
					this.Loading.Value = false;
					return;
				}

				// Loading stays set while the conversation has not received all its data.
				this.Loading.Value = !this.Message.Item.Conversation.AllDataReceived;

				if (message.IsMelvimexMessage && message.Account != null) {
					message.Account.TutorialCheck(Tutorials.IncomingMessage);
				}

				if (this.Message.Item.Conversation.AllDataReceived) {
					// The timestamp is set only on full rebuilds, so runs on incomplete data never
					// delay the next attempt.
					this._lastUpdateMessageRun = DateTime.Now;

					// Pre-render processing runs before any wrapper is built from the
					// conversation's messages.
					MelvimexCore.Get<IConversationPreRenderProcessor>().Process(message.Conversation);

					var messageWrappers =
					message.Conversation.Messages
						.Select(m => new MessageWrapper(this.Dispatcher, m, message))
						.Cast<ConversationItemWrapper>()
						.ToList();

					var eventWrappers =
						message.Conversation.Events
						.Select(e => new EventWrapper(this.Dispatcher, e))
						.Cast<ConversationItemWrapper>()
						.ToList();

					// Participants must exist before issue setup, and issue flags must be set
					// before display ordering reads them.
					this.SetupParticipants();
					this.SetupEventWrappersForIssues(eventWrappers);
					this.SetupWrappersForDisplay(messageWrappers, eventWrappers);
				}
			} catch (Exception ex) {
				MelvimexCore.Get<ILogger>()?.LogException(ex, ELogLevel.Error, this._message.Item?.Account);
			} finally {
				// The loading flag is kept set only for a logged-in Melvimex message with full
				// access. In every other case it is cleared here, even when an exception was
				// logged above.
				if (this.Message.Item == null
					|| this.Message.Item.Account?.IsLoggedIn != true
					|| !this.Message.Item.IsMelvimexMessage
					|| this.Message.Item.Access?.FullAccess == false) {
					this.Loading.Value = false;
				}
			}
		}

		private void Validation_MouseDown(object sender, MouseButtonEventArgs e) {
			// Opens the 2FA dialog only for participants flagged AllowVerificationUpdate by
			// SetupEventWrappersForIssues.
			if (sender is FrameworkElement element && element.DataContext is ParticipantWrapper destination && destination.AllowVerificationUpdate) {
				this._melvimexUIController.ShowRecipient2FADialog(this.Message.Item.Conversation, destination);
			}
		}
		#endregion

		#region CheckIfMessageIsLoaded


		private System.Threading.Timer _checkForLoadedMessageTimer;
		private void ResetLoadedMessageTimer() {

			// Disposing the previous timer means only the latest message's check can fire.
			if (this._checkForLoadedMessageTimer != null) {
				this._checkForLoadedMessageTimer.Dispose();
				this._checkForLoadedMessageTimer = null;
			}

			// A period of -1 makes the timer fire once after 10 s.
			this._checkForLoadedMessageTimer = new System.Threading.Timer(this.CheckForLoadedMesage, null, CheckIfMessageIsLoadedInterval, -1);
		}

		/// <summary>
		/// Runs on a thread-pool thread and raises IsLoadingTooLong only while Loading is still
		/// set.
		/// </summary>
		private void CheckForLoadedMesage(object state) {
			//message has been loaded for way too long, this could mean that loading was not as intended (or we clogged up the thread we loaded on) so show customers a help button


			if (this.Loading.Value) {
				this.IsLoadingTooLong.Value = true;
			}
		}

		/// <summary>
		/// Clears the warning and retries: CertainChange when conversation access is known,
		/// otherwise RetrieveConversation.
		/// </summary>
		private void PackIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			this.IsLoadingTooLong.Value = false;

			if (Message.Item.Conversation.Access != null) {
				Message.Item.Conversation.CertainChange();
			} else {
				Message.Item.Conversation.RetrieveConversation();
			}
		}
		#endregion

		#region Button EventHandlers
		private void Button_ShowReadingPane_Click(object sender, RoutedEventArgs e) {
			this._melvimexUIController.ShowReadingPane();
		}

		/// <summary>
		/// CallerMemberName supplies the calling property's name when none is given.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = "") {
			this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Without access the conversation is retrieved, otherwise refreshed; a rebuild is then
		/// requested with a 5 s gap.
		/// </summary>
		private void OnRefreshClick(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(() => {
				e.Handled = true;
				if (this.Message?.Item?.Conversation != null) {
					if (this.Message.Item.Conversation.Access == null) {
						this.Message.Item.Conversation.RetrieveConversation();
					} else {
						this.Message.Item.Conversation.Refresh();
					}
					this.UpdateMessageThrottled(5000);
				}
			});
		}

		private void OnReplyAllClick(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(() => {
				e.Handled = true;
				this.MenuPopUp.IsOpen = false;
				this._melvimexPluginCaller.HandleReplyAll(this.Message.Item);
			});
		}

		private void OnDotsMenuClick(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(() => {
				e.Handled = true;
				if (sender is Button button) {
					// The popup is looked up by name among the children of the button's parent.
					var popup = button.Parent.FindChild<Popup>("MenuPopUp");
					if (popup != null) {
						popup.IsOpen = true;
					}
				}
			});
		}

		private void OnHideDetailsClick(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(() => { this.SetDetailsPane(false); });
		}

		private void OnForwardClick(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(() => {
				e.Handled = true;
				this.MenuPopUp.IsOpen = false;
				this._melvimexPluginCaller.HandleForwardAll(this.Message.Item, this.Message.Item.MessageIndex);
			});
		}

		private void OnReplyCLick(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(() => {
				e.Handled = true;
				this.MenuPopUp.IsOpen = false;
				this._melvimexPluginCaller.HandleReply(this.Message.Item, this.Message.Item.MessageIndex);
			});
		}

		/// <summary>
		/// Closes the menu, then prints the message HTML, using the conversation subject plus
		/// ".pdf" as file name; the configuration decides whether output is PDF.
		/// </summary>
		private void Print_MouseLeftUpButton(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(async () => {
				e.Handled = true;
				this.MenuPopUp.IsOpen = false;
				string toPrint = this.Message.Item.GetMessageHtml(true, false, false, false, true);
				string fileName = this.Message.Item.Conversation.Subject + ".pdf";
				await PrintAndPdfUtils.PrintHtmlAsync(toPrint, fileName, true, SystemConfigurationFacade.CurrentValue.PrintMessageAsPdf);
			});
		}

		/// <summary>
		/// Uses the same HTML call as printing except for the fourth argument, and puts the result
		/// on the clipboard as HTML.
		/// </summary>
		private void Copy_MouseLeftUpButton(object sender, RoutedEventArgs e) {
			CallWrapper.WrapCall(() => {
				this.MenuPopUp.IsOpen = false;
				e.Handled = true;
				string toPrint = this.Message.Item.GetMessageHtml(true, false, false, true, true);
				GeneralUtils.AddHTMLToClipboard(toPrint);
			});
		}

		#endregion.
	}
}
