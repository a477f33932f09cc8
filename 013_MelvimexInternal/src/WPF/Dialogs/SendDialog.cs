using DateTimeExtensions.TimeOfDay;
using System.Windows.Input;
using System.Windows.Threading;
using Melvimex.Communication;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using Melvimex.Core;
using Melvimex.Core.Config;
using Melvimex;
using Melvimex.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System;
using Image = System.Windows.Controls.Image;
using Timer = System.Windows.Forms.Timer;
using MaterialDesignThemes.Wpf;
using Melvimex.Internal.WPF.Custom;

namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    /// Interaction logic for SendDialog.xaml
    /// </summary>
    public partial class SendDialog : MelvimexDialogBase, Common.Interfaces.ISender
    {

        private readonly Timer _timer;
        private bool _autoSkipCountdown;
        private bool _canceled;
        private Action _onClose;
        private int _sendAutomaticTimout;
        private DateTimeOffset _timerTime;

        /// <summary>
        /// The draft message that is being sent
        /// </summary>
        public MelvimexDraftWrapper DraftMessage { get; }

        /// <summary>
        /// Overview state
        /// </summary>
        public NotifyWrapper<int> EffectiveState { get; }


        public WrapperBase<MelvimexMessageSender> MessageSender { get; }

        /// <summary>
        /// Dialog is waiting for confirmation when this is greater than 0 seconds
        /// </summary>
        public NotifyWrapper<int> SendAutomatic { get; }

        /// <summary>
        /// Send confirmation accepted
        /// </summary>
        public NotifyWrapper<bool> SendConfirmationAccepted { get; }

        /// <summary>
        /// Sender of the current message
        /// </summary>
        public WrapperBase<MelvimexSender> Sender { get; }

        /// <summary>
        /// Show an error on the send confirmation checkbox
        /// Gets filled when you try to send without ticking the checkbox
        /// </summary>
        public NotifyWrapper<bool> ShowConfirmationError { get; }

        /// <summary>
        /// Should we show the send confirmation checkbox
        /// </summary>
        public NotifyWrapper<bool> ShowSendConfirmation { get; }

        /// <summary>
        /// Is the melvimex mode enabled or disabled
        /// </summary>
        public NotifyWrapper<bool> WithMelvimex { get; }

        /// <summary>
        /// Notify whether something changed while sending the message
        /// </summary>
        public NotifyWrapper<bool> ChangedDuringSend { get; }

        /// <summary>
        /// Constructor for sender window
        /// </summary>
        public SendDialog(bool withMelvimexMode = true) : base()
        {
            _canceled = false;
            _timer = new Timer();
            _autoSkipCountdown = false;

            try
            {
                // Init wrappers
                Sender = new WrapperBase<MelvimexSender>(Dispatcher);
                // Subscribed before the first Sender.Item is assigned, so the first state change
                // from SetSender is already handled.
                Sender.PropertyChanged += Sender_PropertyChanged;

                MessageSender = new WrapperBase<MelvimexMessageSender>(Dispatcher);
                EffectiveState = new NotifyWrapper<int>(0, Dispatcher);

                DraftMessage = new MelvimexDraftWrapper(Dispatcher);

                WithMelvimex = new NotifyWrapper<bool>(Dispatcher);
                SendAutomatic = new NotifyWrapper<int>(Dispatcher);
                SendConfirmationAccepted = new NotifyWrapper<bool>(Dispatcher);
                ShowConfirmationError = new NotifyWrapper<bool>(Dispatcher);
                // The confirmation checkbox appears only in melvimex mode and only when the system
                // configuration enables it. This value also chooses between confirmation and
                // countdown in Sender_PropertyChanged.
                ShowSendConfirmation = new NotifyWrapper<bool>(Dispatcher)
                {
                    Value = withMelvimexMode && SystemConfigurationFacade.CurrentValue.ShowSendConfirmation
                };
                ChangedDuringSend = new NotifyWrapper<bool>(Dispatcher);

                InitializeComponent();
                InitBase();
                
                Title = withMelvimexMode
                            ? ResourceProvider.GetString("melvimexSenderDialog_Caption")
                            : ResourceProvider.GetString("melvimexSenderDialogChecking_Caption");

                WithMelvimex.Value = withMelvimexMode;
                
                Closing += SenderDialog_Closing;
                ContentRendered += SenderDialog_ContentRendered;

            }
            catch (Exception exception)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>()
                    .LogException(exception,
                                  Common.Types.ELogLevel.Error,
                                  Sender?.Item?.Message?.Account);
            }
        }

        /// <summary>
        /// Close message monitor
        /// </summary>
        public void CloseWindow()
        {
            // Queued on the dispatcher so other threads can call it. The close then runs on the UI
            // thread after pending work.
            Dispatcher.BeginInvoke(new Action(CloseWindowImpl));
        }

        /// <summary>
        /// Should the dialog be visible
        /// </summary>
        /// <returns></returns>
        public bool NeedToShow()
        {
            // With no sender assigned yet, the dialog counts as needed.
            return Sender.Item?.Running ?? true;
        }

        /// <summary>
        /// Assign the on close action
        /// </summary>
        public void SetOnClose(Action onClose)
        {
            _onClose = onClose;
        }

        /// <summary>
        /// Assign the sender from the view
        /// </summary>
        public void SetSender(object sender)
        {
            try
            {
                var melvimexSender = sender as MelvimexSender;
                Sender.Item = melvimexSender;
                // This throws if sender is not a MelvimexSender or has no Message. The exception is
                // logged, and Sender.Item may then be set while MessageSender and DraftMessage are
                // not.
                MessageSender.Item = melvimexSender.Message.Sender as MelvimexMessageSender;
                DraftMessage.Message = melvimexSender.Message;
                // SetSender can run after the user has already canceled. In that case the new
                // sender is canceled at once so it does not keep running unseen.
                if (_canceled)
                {
                    melvimexSender.Cancel();
                }
            }
            catch (Exception exception)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>()
                    .LogException(exception,
                                  Common.Types.ELogLevel.Error,
                                  Sender?.Item?.Message?.Account);
            }
        }

        /// <summary>
        /// Event user wants to cancel the message creation
        /// </summary>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            CanceledByUser();
        }

        /// <summary>
        /// Close button clicked
        /// </summary>
        protected override void Close_Click(object sender, RoutedEventArgs e)
        {
            CanceledByUser();
        }

        /// <summary>
        /// Closed by user event
        /// </summary>
        private void CanceledByUser()
        {
            // Set before closing so that a sender assigned later through SetSender is canceled
            // right away.
            _canceled = true;

            if (Sender.Item != null)
            {
                Sender.Item.CancelledByUser();
            }
            // Closing also raises SenderDialog_Closing, which cancels a running sender and calls
            // _onClose.
            CloseWindowImpl();
        }

        /// <summary>
        /// Close message monitor
        /// </summary>
        private void CloseWindowImpl()
        {
            try
            {
                Close();
            }
            catch (Exception exception)
            {
                _melvimexLogReporter.LogException(exception,
                                                Common.Types.ELogLevel.Error,
                                                Sender?.Item?.Message?.Account);
            }
        }



        

        /// <summary>
        /// Event when the user clicks the send area without accepting the send confirmation
        /// </summary>
        private void ContentControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the send area while the send button is not usable flags the confirmation
            // checkbox as needing attention.
            ShowConfirmationError.Value = true;
        }

        /// <summary>
        /// Event when the user clicks on the ignore all button
        /// </summary>
        private void DismissAll_Button_Click(object sender, RoutedEventArgs e)
        {
            IgnoreAllViolations();
            _autoSkipCountdown = true;
        }

        /// <summary>
        /// Goe through all the pending violations and set them as ignored
        /// </summary>
        private void IgnoreAllViolations()
        {
            try
            {
                // Only non-null violations that allow ignoring are touched. ToList takes a
                // snapshot first, so ignoring items cannot change the collection while it is being
                // enumerated.
                DraftMessage.PendingViolations.Where(v => v != null && (v.Item?.CanIgnore ?? false)).ToList()
                .Map(v => v.Item.Ignore());
                
            }
            catch (Exception exception)
            {
                _melvimexLogReporter.LogException(exception,
                                                Common.Types.ELogLevel.Error,
                                                Sender?.Item?.Message?.Account);
            }
        }

        /// <summary>
        /// Get effective state
        /// </summary>
        private int GetState()
        {
            // Maps the sender's ESendState to the view's overview state 0–5. No sender and unknown
            // states map to 0. Sender_PropertyChanged treats 4 (sending or sent) specially.
            if (Sender.Item == null)
            {
                return 0;
            }

            switch (Sender.Item.SendState)
            {
                // Initial state, we have to do primary attachments and hashes
                case ESendState.Before:
                    return 0;

                // Generate attachments
                case ESendState.CheckUploads:
                    return 1;

                // Check attachments, regenerate or remove them if needed
                case ESendState.CheckFiles:

                // Check al the parameters and fill in the violations
                case ESendState.Validate:
                    return 2;

                // Stay in this state untill we dismiss all found violations
                case ESendState.Violations:
                    return 3;

                // Send the message
                case ESendState.SendMessage:

                // Send done
                case ESendState.After:
                    return 4;

                // Waiting for the send confirmation
                case ESendState.SendConfirmation:
                    return 5;
            }

            return 0;
        }

        /// <summary>
        /// Send confirmation CheckBox_Clicked
        /// </summary>
        private void MessageConfirmation_CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                var checkBox = sender as CheckBox;
                if (checkBox != null)
                {
                    SendConfirmationAccepted.Value = checkBox.IsChecked.GetValueOrDefault();
                    // The error is cleared whenever the checkbox is clicked, whether it ends up
                    // ticked or not.
                    if (ShowConfirmationError.Value)
                    {
                        ShowConfirmationError.Value = false;
                    }

                }
            }
           
        }

        /// <summary>
        /// Event when the user wants to skip validation
        /// </summary>
        private void SendAnyway_Button_Click(object sender, RoutedEventArgs e)
        {
            // _canceled is set first. Then the Cancel call below, and any later property change,
            // cannot start the countdown or the auto send path.
            _canceled = true;

            if (Sender.Item != null)
            {
                Sender.Item.SendWithoutChecksClicked();
                // Violations are ignored after SendWithoutChecksClicked and before Cancel, so the
                // send-without-checks path finds no pending blocking violations.
                IgnoreAllViolations();

                // Even if we make it send the messgae we want to cancel the process, so it won't invoke melvimex
                Sender.Item.Cancel();
            }

            CloseWindowImpl();
        }

        /// <summary>
        /// Sender state has been changed
        /// </summary>
        private void Sender_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EffectiveState.Value = GetState();

            // The dialog closes itself as soon as the sender reports it is no longer running. No
            // further state handling is done after that.
            if (Sender?.Item?.Running == false)
            {
                CloseWindowImpl();
                return;
            }

            if (EffectiveState.Value == 4)
            {
                // MessageSender.Item must be set before the sender can reach state 4, because this
                // line dereferences it without a null check.
                ChangedDuringSend.Value = MessageSender.Item.ChangedDuringSend;
                // After "Ignore all", sending continues at once with no countdown, but only if the
                // dialog has not been canceled.
                if (_autoSkipCountdown && !_canceled)
                {
                    ResetSendingWorkflowProperties();
                }
                else if (ShowSendConfirmation.Value)
                {
                    ResetSendingWorkflowProperties();
                }
                else
                {
                    // Without a confirmation step, state 4 starts a 5 second countdown, checked
                    // every 100 ms, and then sends automatically. SendAutomatic holds the whole
                    // seconds shown to the user.
                    ChangedDuringSend.Value = true;
                    // A countdown already running is left alone, and the handler is added once.
                    if (!_timer.Enabled)
                    {
                        _timerTime = DateTimeOffset.Now;
                        _sendAutomaticTimout = 5000;

                        SendAutomatic.Value = _sendAutomaticTimout / 1000;
                        _timer.Tick -= Timer_Tick;
                        _timer.Tick += Timer_Tick;
                        _timer.Interval = 100;
                        _timer.Enabled = true;
                    }
                }
            }
        }



        /// <summary>
        /// Event when the sender window is closing
        /// Unassign all the events
        /// </summary>
        private void SenderDialog_Closing(object sender, CancelEventArgs e)
        {
            // Any close path, including the window frame, counts as a cancel. This stops a running
            // countdown on its next tick.
            _canceled = true;
            
            // Unsubscribed before Cancel, so the sender's state changes during cancel do not
            // re-enter Sender_PropertyChanged on a closing window.
            Sender.PropertyChanged -= Sender_PropertyChanged;

            if(Sender.Item != null
                && Sender.Item.Running)
                Sender.Item.Cancel();

            // _onClose runs on every close, whether the user canceled, the message was sent, or
            // the sender stopped.
            if (_onClose != null)
            {
                _onClose();
            }
        }

        /// <summary>
        /// Event when the content is rendered
        /// Closes the dialog when the sender is no longer running
        /// </summary>
        private void SenderDialog_ContentRendered(object sender, EventArgs e)
        {
            // Runs only once. It covers a sender that finished before the first render, whose "not
            // running" change was already handled or missed.
            ContentRendered -= SenderDialog_ContentRendered;
            
            if (Sender.Item != null
                && !Sender.Item.Running)
            {
                CloseWindowImpl();
            }

        }

        /// <summary>
        /// EVent when the send button is clicked
        /// </summary>
        private void SendNow_Button_Click(object sender, RoutedEventArgs e)
        {
            ResetSendingWorkflowProperties();
        }

        /// <summary>
        /// Event when the user wants to skip further validations by clicking on the confirm button
        /// </summary>
        private void SendNow_SendConfirmation_Button_Click(object sender, RoutedEventArgs e)
        {
            // Locks the draft against further changes before the confirmation is marked valid, so
            // the confirmed content is what gets sent.
            DraftMessage.CanChangeEnabled = false;
            DraftMessage.Message.SendConfirmationValid = true;
        }

        /// <summary>
        /// Elapsed timer
        /// If we are still waiting for the user to do something
        /// Send the message when the countdown reaches 0
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // The countdown stops without sending if the dialog was canceled or closed, or if the
            // sender has stopped running.
            if (!_canceled &&
                Sender.Item != null &&
                Sender.Item.Running)
            {
                // Measures the real time since the previous tick instead of assuming 100 ms,
                // because a Windows Forms timer tick can arrive late or be skipped while the UI
                // thread is busy. Example: a tick 130 ms after the last one takes 130 off the 5000
                // ms budget.
                var diff = (int)(DateTimeOffset.Now - _timerTime).TotalMilliseconds;

                _timerTime = DateTimeOffset.Now;
                _sendAutomaticTimout -= diff;
                // When the budget reaches zero or below, the timer is stopped and disposed before
                // sending. This means ResetSendingWorkflowProperties runs only once per countdown.
                if (_sendAutomaticTimout <= 0)
                {
                    _timer.Stop();
                    _timer.Dispose();
                    ResetSendingWorkflowProperties();
                }
                // Integer division rounds down. 4999 ms therefore shows 4, and any remaining time
                // under 1000 ms shows 0 before the send fires.
                SendAutomatic.Value = _sendAutomaticTimout / 1000;

            }
            else
            {
                _timer.Stop();
                _timer.Dispose();
            }
        }

        private void ResetSendingWorkflowProperties()
        {
            // Needs MessageSender.Item to be set. Every caller reaches here only after state 4 or
            // a user action on a running send.
            MessageSender.Item.ResetSendingWorkflowProperties();
            ChangedDuringSend.Value = false;
        }
    }
}
