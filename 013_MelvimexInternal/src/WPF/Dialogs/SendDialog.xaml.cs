/*
 * Shows the progress of sending one message in a WPF dialog and lets the user cancel, send without
 * checks, ignore violations or confirm the send. The sender object arrives later through
 * SetSender, and its property changes drive the dialog through Sender_PropertyChanged. That
 * handler maps the send state to a stage number, closes the window once the sender stops running,
 * and at stage 4 either resets the workflow at once or starts a five-second countdown. The
 * _canceled flag is shared by all handlers: user cancel, send-anyway and closing set it, and
 * SetSender and Timer_Tick read it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Core.Config;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Dialogs
{
    public partial class SendDialog : Internal.WPF.Custom.MelvimexDialogBase, ISender
    {
        // wrapper objects we are using to bind the data to the form

        public MelvimexDraftWrapper DraftMessage { get; }
        /// <summary>
        /// Stage number from GetState, between 0 and 5, recomputed on every sender property change.
        /// </summary>
        public NotifyWrapper<int> EffectiveState { get; }
        public WrapperBase<MelvimexMessageSender> MessageSender { get; }
        /// <summary>
        /// Whole seconds left on the countdown, starting at 5.
        /// </summary>
        public NotifyWrapper<int> SendAutomatic { get; }
        public NotifyWrapper<bool> SendConfirmationAccepted { get; }
        public WrapperBase<MelvimexSender> Sender { get; }
        public NotifyWrapper<bool> ShowConfirmationError { get; }
        public NotifyWrapper<bool> ShowSendConfirmation { get; }
        public NotifyWrapper<bool> WithMelvimex { get; }
        public NotifyWrapper<bool> ChangedDuringSend { get; }
        
        private readonly System.Windows.Forms.Timer _timer;
        /// <summary>
        /// Set by the dismiss-all button; when set and not canceled, stage 4 resets the workflow
        /// without a countdown.
        /// </summary>
        private bool _autoSkipCountdown;
        /// <summary>
        /// Once true, a sender passed to SetSender later is cancelled at once, and the next timer
        /// tick stops the countdown.
        /// </summary>
        private bool _canceled;
        private Action _onClose;

        /// <summary>
        /// Milliseconds left on the countdown, reduced on each tick by the real time elapsed.
        /// </summary>
        private int _sendAutomaticTimout;
        /// <summary>
        /// Time of the previous tick, so the countdown follows the clock and not the tick count.
        /// </summary>
        private DateTimeOffset _timerTime;

        /// <summary>
        /// The wrappers are created before InitializeComponent runs. Send confirmation is shown
        /// only when withMelvimexMode and the system configuration both enable it.
        /// </summary>
        public SendDialog(bool withMelvimexMode = true)
        {
            _canceled = false;
            _timer = new System.Windows.Forms.Timer();
            _autoSkipCountdown = false;

            try
            {
                // From here on, every property change of the wrapped sender runs
                // Sender_PropertyChanged.
                Sender = new WrapperBase<MelvimexSender>(Dispatcher);
                Sender.PropertyChanged += Sender_PropertyChanged;
                MessageSender = new WrapperBase<MelvimexMessageSender>(Dispatcher);
                
                EffectiveState = new NotifyWrapper<int>(0, Dispatcher);
                DraftMessage = new MelvimexDraftWrapper(Dispatcher);
                WithMelvimex = new NotifyWrapper<bool>(Dispatcher);
                SendAutomatic = new NotifyWrapper<int>(Dispatcher);
                SendConfirmationAccepted = new NotifyWrapper<bool>(Dispatcher);
                ShowConfirmationError = new NotifyWrapper<bool>(Dispatcher);
                ShowSendConfirmation = new NotifyWrapper<bool>(Dispatcher)
                {
                    Value = withMelvimexMode && SystemConfigurationFacade.CurrentValue.ShowSendConfirmation
                };
                ChangedDuringSend = new NotifyWrapper<bool>(Dispatcher);

                InitializeComponent();
                InitBase();
                Title = withMelvimexMode
                    ? Localization.Provider.ResourceProvider.GetString("melvimexSenderDialog_Caption")
                    : Localization.Provider.ResourceProvider.GetString("melvimexSenderDialogChecking_Caption");
                WithMelvimex.Value = withMelvimexMode;

                Closing += SenderDialog_Closing;
                ContentRendered += SenderDialog_ContentRendered;
            }
            catch (Exception ex)
            {
                // Failures are logged at Info and not rethrown, so the dialog can be left only
                // partly built, with Sender possibly still null.
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Info, Sender?.Item?.Message?.Account);
            }
        }

        /// <summary>
        /// Posts the close to the dispatcher with BeginInvoke, so this returns before the window
        /// has closed.
        /// </summary>
        public void CloseWindow() => Dispatcher.BeginInvoke(new Action(CloseWindowImpl));

        /// <summary>
        /// True while no sender is set yet, or while the set sender is running.
        /// </summary>
        public bool NeedToShow() => Sender.Item?.Running ?? true;

        public void SetOnClose(Action onClose) => _onClose = onClose;

        public void SetSender(object sender)
        {
            try
            {
                // A non-MelvimexSender argument casts to null, and the next line then throws into
                // the catch below.
                var melvimexSender = sender as MelvimexSender;
                Sender.Item = melvimexSender;
                MessageSender.Item = melvimexSender.Message.Sender as MelvimexMessageSender;
                DraftMessage.Message = melvimexSender.Message;

                if (_canceled) melvimexSender.Cancel();
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e, ELogLevel.Info, Sender?.Item?.Message?.Account);
            }
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e) => CanceledByUser();

        protected override void Close_Click(object sender, RoutedEventArgs e) => CanceledByUser();

        /// <summary>
        /// The flag is set before closing, so SenderDialog_Closing and Timer_Tick see the cancel.
        /// </summary>
        private void CanceledByUser()
        {
            _canceled = true;
            Sender.Item?.CancelledByUser();
            CloseWindowImpl();
        }

        private void CloseWindowImpl()
        {
            try
            {
                Close();
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, ELogLevel.Info, Sender?.Item?.Message?.Account);
            }
        }

        /// <summary>
        /// Clicking the content area shows the confirmation error until the checkbox is clicked.
        /// </summary>
        private void ContentControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShowConfirmationError.Value = true;
        }

        private void DismissAll_Button_Click(object sender, RoutedEventArgs e)
        {
            IgnoreAllViolations();
            _autoSkipCountdown = true;
        }

        private void IgnoreAllViolations()
        {
            try
            {
                // Null entries and those that cannot be ignored are filtered out. ToList fixes the
                // list before Map calls Ignore on each entry.
                DraftMessage.PendingViolations.Where(v => v?.Item?.CanIgnore ?? false).ToList().Map(v => v.Item.Ignore());
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, ELogLevel.Info, Sender?.Item?.Message?.Account);
            }
        }

        /// <summary>
        /// Several states share a stage: CheckFiles and Validate both give 2, and SendMessage and
        /// After both give 4. No sender or an unlisted state gives 0.
        /// </summary>
        private int GetState() =>
            Sender.Item == null
                ? 0
                : Sender.Item.SendState switch
                {
                    ESendState.CheckUploads => 1,
                    ESendState.CheckFiles => 2,
                    ESendState.Validate => 2,
                    ESendState.Violations => 3,
                    ESendState.SendMessage => 4,
                    ESendState.After => 4,
                    ESendState.SendConfirmation => 5,

                    _ => 0
                };

        private void MessageConfirmation_CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not null)
            {
                var checkbox = sender as System.Windows.Controls.CheckBox;
                if (checkbox is not null)
                {
                    // Accepted only when IsChecked is exactly true; a null indeterminate state
                    // counts as false.
                    SendConfirmationAccepted.Value = checkbox.IsChecked == true;
                    if (ShowConfirmationError.Value)
                    {
                        ShowConfirmationError.Value = false;
                    }
                }
            }
        }

        /// <summary>
        /// The flag is set first, so the countdown stops at its next tick. The sender is told
        /// checks were skipped, its violations are ignored, and it is cancelled before the window
        /// closes.
        /// </summary>
        private void SendAnyway_Button_Click(object sender, RoutedEventArgs e)
        {
            _canceled = true;
            if (Sender.Item != null)
            {
                Sender.Item.SendWithoutChecksClicked();
                IgnoreAllViolations();
                Sender.Item.Cancel();
            }

            CloseWindowImpl();
        }

        private void Sender_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            EffectiveState.Value = GetState();

            // A stopped sender closes the dialog before any stage-4 handling.
            if (Sender?.Item?.Running == false)
            {
                CloseWindowImpl();
                return;
            }

            if (EffectiveState.Value == 4)
            {
                // State changed to send (or before and after). We're sending now
                ChangedDuringSend.Value = MessageSender.Item.ChangedDuringSend;

                // There are three paths: auto-skip, the confirmation UI, or a countdown that ends
                // in the same reset.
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
                    // Overrides the value read from MessageSender above while the countdown runs.
                    ChangedDuringSend.Value = true;

                    // Repeated stage-4 changes must not restart a countdown that is already
                    // running.
                    if (!_timer.Enabled)
                    {
                        _timerTime = DateTimeOffset.Now;
                        _sendAutomaticTimout = 5000;
                        SendAutomatic.Value = _sendAutomaticTimout / 1000;

                        // Removing the handler before adding it keeps exactly one Timer_Tick
                        // subscription.
                        _timer.Tick -= Timer_Tick;
                        _timer.Tick += Timer_Tick;
                        _timer.Interval = 100;
                        _timer.Enabled = true;
                    }
                }
            }
        }

        private void SenderDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _canceled = true;
            // Unsubscribes so no later sender change reaches Sender_PropertyChanged on a closing
            // window.
            Sender.PropertyChanged -= Sender_PropertyChanged;
            if (Sender.Item?.Running == true)
            {
                Sender.Item.Cancel();
            }

            _onClose?.Invoke();
        }

        private void SenderDialog_ContentRendered(object sender, EventArgs e)
        {
            // Runs once. A sender that had already finished before the first render closes the
            // window right away.
            ContentRendered -= SenderDialog_ContentRendered;
            if (Sender.Item?.Running == false)
            {
                CloseWindowImpl();
            }
        }

        private void SendNow_Button_Click(object sender, RoutedEventArgs e)
        {
            ResetSendingWorkflowProperties();
        }
        
        private void SendNow_SendConfirmation_Button_Click(object sender, RoutedEventArgs e)
        {
            // Locks the draft against changes and marks its send confirmation as valid.
            DraftMessage.CanChangeEnabled = false;
            DraftMessage.Message.SendConfirmationValid = true;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stops and disposes the timer when the user canceled or the sender is no longer
            // running.
            if (_canceled || Sender.Item?.Running != true)
            {
                _timer.Stop();
                _timer.Dispose();
                return;
            }

            // decrease send count down
            var nextTimeSpan = DateTimeOffset.Now;
            var diff = nextTimeSpan - _timerTime;
            _timerTime = DateTimeOffset.Now;
            // For example, a first tick 100 ms after start leaves 4900 ms, and integer division
            // then shows 4 seconds.
            _sendAutomaticTimout -= (int) diff.TotalMilliseconds;

            // At zero or below the countdown ends, and the workflow is reset as if Send Now had
            // been clicked.
            if (_sendAutomaticTimout <= 0)
            {
                _timer.Stop();
                _timer.Dispose();
                ResetSendingWorkflowProperties();
            }

            // Integer division shows a small negative remainder, such as -50 ms, as 0.
            SendAutomatic.Value = _sendAutomaticTimout / 1000;
        }

        private void ResetSendingWorkflowProperties()
        {
            // ChangedDuringSend is cleared after the message sender resets its workflow
            // properties.
            MessageSender.Item.ResetSendingWorkflowProperties();
            ChangedDuringSend.Value = false;
        }
    }
}
