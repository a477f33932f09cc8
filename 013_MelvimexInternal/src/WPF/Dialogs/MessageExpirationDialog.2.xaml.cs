/*
 * Runs a WPF dialog that schedules, performs at once, or cancels the revoking or deleting of a
 * sent message (MessageWrapper) or of a draft (MelvimexDraftWrapper). Each constructor loads the
 * time unit, time value, on/off state and delete flag from its wrapper, keeps a copy of the time
 * fields, and then builds the view. Property setters and click handlers keep DateTimeOfRevoking,
 * the save button's visibility and the ExpirationSetCorrectly flag up to date for the bindings.
 * Apply sends control to a message or a draft confirmation path. That path shows a warning through
 * _melvimexUIController and writes back to the wrapper only when the user confirms; otherwise the
 * time fields return to their loaded values.
 */
using Melvimex.Internal.WPF.Custom;
using Melvimex.Common;
using Melvimex.Messages;
using Melvimex.Presentation.ViewModel.MessageBase;
using Melvimex.Rules;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melvimex.Internal.WPF.Events;
using System.Windows.Media.Animation;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization.Json;
using System.Windows.Markup;
using Melvimex.Internal.WPF.Controls;
using System.Windows.Forms;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Core.Time.Model;

namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    /// Interaction logic for MessageExpirationDialog.xaml
    /// </summary>
    public partial class MessageExpirationDialog : MelvimexDialogBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned only by the draft constructor; it stays null when the dialog edits a sent
        /// message.
        /// </summary>
        private readonly MelvimexDraftWrapper _draftWrapper;
        /// <summary>
        /// Most members branch on whether this is null to choose between message handling and draft
        /// handling.
        /// </summary>
        private readonly MessageWrapper _messageWrapper;
        private bool _revokeTurnedOn;
        /// <summary>
        /// Copy of the loaded values, restored by UndoUserChangesToOriginalValues when Apply is not
        /// confirmed.
        /// </summary>
        private TimeConstructType _originalTimeConstruct;
        private TimeConstructType _timeConstruct;
        private double _originalTimeValue;
        private double _timeValue;

        public event PropertyChangedEventHandler PropertyChanged;

        public NotifyWrapper<DateTimeOffset> DateTimeOfRevoking { get; set; }

        public NotifyWrapper<bool> ExpirationOnLaterDate { get; set; }

        /// <summary>
        /// Tells whether the wrapped item already had an expiration when read; the save button's
        /// visibility and the validity check both use it.
        /// </summary>
        public bool ExpirationSetAtStart
        {
            get
            {
                if (this._messageWrapper != null)
                    return this._messageWrapper.ExpireStatus.ScheduledExpirationSet;
                else
                    return this._draftWrapper.ExpirationSet;
            }
        }

        public NotifyWrapper<bool> ExpirationSetCorrectly { get; set; }

        public NotifyWrapper<bool> IsDelete { get; set; }

        public bool MessageWrapperRevoking
        {
            get { return _messageWrapper != null; }
        }

        /// <summary>
        /// The setter refreshes the save button's visibility and the validity flag, so the view
        /// reacts at once when the user switches revoke on or off.
        /// </summary>
        public bool RevokeTurnedOn
        {
            get { return _revokeTurnedOn; }
            set
            {
                _revokeTurnedOn = value;
                this.SetVisibilityOfSaveButton();
                this.DetermineExpirationSetCorrectly();
            }
        }

        public bool ScheduledExpirationSet
        {
            get
            {
                if (this._messageWrapper == null) return false;
                else return this._messageWrapper.ExpireStatus.ScheduledExpirationSet;
            }
        }

        /// <summary>
        /// Each assignment recomputes DateTimeOfRevoking from the current unit and value, so the
        /// revoke date is fixed at the last edit and not at the moment Apply is clicked.
        /// </summary>
        public TimeConstructType TimeConstruct
        {
            get { return _timeConstruct; }
            set
            {
                _timeConstruct = value;
                this.SetDateTimeOfRevoking();
                this.DetermineExpirationSetCorrectly();
                OnPropertyChanged("TimeConstruct");
            }
        }

        public double TimeValue
        {
            get { return _timeValue; }
            set
            {
                _timeValue = value;
                this.SetDateTimeOfRevoking();
                this.DetermineExpirationSetCorrectly();
                OnPropertyChanged("TimeValue");
            }
        }

        public NotifyWrapper<Visibility> VisibilityOfSaveButton { get; set; }

        public NotifyWrapper<double> WidthForTimeSelectorControl { get; set; }

        /// <summary>
        /// The order matters: the wrappers must exist before the property setters below write to
        /// them, and _messageWrapper must be set before the setters call ExpirationSetAtStart.
        /// </summary>
        public MessageExpirationDialog(MessageWrapper message)
        {
            try
            {
                this.InitializeNotifyWrappers();
                // A null argument throws here, but the catch below only logs the error, so the
                // dialog is still created without InitializeComponent having run.
                this._messageWrapper = message ?? throw new ArgumentNullException(nameof(message));

                // TimeConstruct is assigned before TimeValue, so the first revoke date is computed
                // with TimeValue still 0; the next line computes it again.
                this.TimeConstruct = _messageWrapper?.ExpireStatus.ZivExpirationCore.TimeConstruct ?? TimeConstructType.Days;
                this.TimeValue = _messageWrapper?.ExpireStatus.ZivExpirationCore.TimeValue ?? 0;
                this.RevokeTurnedOn = _messageWrapper.ExpireStatus.ScheduledExpirationSet;
                // Delete starts selected only if an expiration is already scheduled and its method
                // is Delete; in every other case the dialog opens in revoke mode.
                this.IsDelete.Value = _messageWrapper.ExpireStatus.ScheduledExpirationSet && _messageWrapper.ExpireStatus.ZivExpirationCore.EExpirMethod == ExpirationMethod.Delete;
                this.ExpirationOnLaterDate.Value = true;

                // Copied after the setters have run, so the copy holds the values that were
                // actually loaded.
                _originalTimeConstruct = this.TimeConstruct;
                _originalTimeValue = this.TimeValue;

                this.InitializeComponent();
                this.InitBase();
            }
            catch (Exception exception)
            {
                MelvimexCore
                    .Get<ILogger>()
                    .LogException(exception);
            }
        }

        public MessageExpirationDialog(MelvimexDraftWrapper draft)
        {
            try
            {
                this.InitializeNotifyWrappers();
                this._draftWrapper = draft ?? throw new ArgumentNullException(nameof(draft));

                this.TimeConstruct = _draftWrapper?.TimeConstruct ?? TimeConstructType.Days;
                this.TimeValue = _draftWrapper?.TimeValue ?? 0;
                this.RevokeTurnedOn = _draftWrapper.ExpirationSet;
                // Unlike the message constructor, this reads the draft's stored method whether or
                // not ExpirationSet is true.
                this.IsDelete.Value = _draftWrapper.ExpirationMethod == ExpirationMethod.Delete;
                this.ExpirationOnLaterDate.Value = true;

                _originalTimeConstruct = this.TimeConstruct;
                _originalTimeValue = this.TimeValue;

                this.InitializeComponent();
                this.InitBase();
            }
            catch (Exception exception)
            {
                MelvimexCore
                    .Get<ILogger>()
                    .LogException(exception);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sends the request to the message or draft path. An exception there leaves
        /// confirmationGiven false, so the undo step runs and the dialog stays open.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            bool confirmationGiven = false;
            try
            {
                if (this._messageWrapper != null)
                {
                    confirmationGiven = this.ShowMessageConfirmation();
                }
                else
                {
                    confirmationGiven = this.ShowDraftConfirmation();
                }
            }
            catch (Exception exception)
            {
                MelvimexCore
                    .Get<ILogger>()
                    .LogException(exception);
            }
            if (confirmationGiven)
            {
                this.Close();
                return;
            }
            // Only TimeValue and TimeConstruct are reverted; the on/off state, the delete choice
            // and the later/now choice stay as the user left them.
            this.UndoUserChangesToOriginalValues();
        }

        private void BorderButton_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Border border = sender as Border;
            // A zero width, as before layout, is ignored, so the time selector keeps the last
            // nonzero width.
            if (border != null && border.ActualWidth != 0)
            {
                this.WidthForTimeSelectorControl.Value = border.ActualWidth;
            }
        }

        /// <summary>
        /// With revoke on, "later" chosen and TimeValue 0 the result is false; with revoke on and
        /// "now" chosen it is true whatever the value; with revoke off it is true only if an
        /// expiration existed at the start.
        /// </summary>
        private void DetermineExpirationSetCorrectly()
        {
            this.ExpirationSetCorrectly.Value =
                (this.RevokeTurnedOn && this.ExpirationOnLaterDate.Value && this.TimeValue > 0) ||
                (this.RevokeTurnedOn && !this.ExpirationOnLaterDate.Value) ||
                (!this.RevokeTurnedOn && this.ExpirationSetAtStart);
        }

        /// <summary>
        /// The Everyone choice selects delete mode; Recipients_Click selects revoke mode.
        /// </summary>
        private void Everyone_Click(object sender, MouseButtonEventArgs e)
        {
            this.IsDelete.Value = true;
        }

        /// <summary>
        /// Must run before any property setter, because the setters read and write these wrappers;
        /// each wrapper gets the dialog's Dispatcher.
        /// </summary>
        private void InitializeNotifyWrappers()
        {
            this.IsDelete = new NotifyWrapper<bool>(this.Dispatcher);
            this.ExpirationOnLaterDate = new NotifyWrapper<bool>(this.Dispatcher);
            this.DateTimeOfRevoking = new NotifyWrapper<DateTimeOffset>(this.Dispatcher);
            this.ExpirationSetCorrectly = new NotifyWrapper<bool>(this.Dispatcher);
            this.WidthForTimeSelectorControl = new NotifyWrapper<double>(this.Dispatcher);
            this.VisibilityOfSaveButton = new NotifyWrapper<Visibility>(this.Dispatcher);
        }

        /// <summary>
        /// Later and Now only switch the mode and check validity again; the revoke date already
        /// computed stays as it is.
        /// </summary>
        private void Later_Click(object sender, MouseButtonEventArgs e)
        {
            this.ExpirationOnLaterDate.Value = true;
            this.DetermineExpirationSetCorrectly();
        }

        private void Now_Click(object sender, MouseButtonEventArgs e)
        {
            this.ExpirationOnLaterDate.Value = false;
            this.DetermineExpirationSetCorrectly();
        }

        private void Recipients_Click(object sender, MouseButtonEventArgs e)
        {
            this.IsDelete.Value = false;
        }

        private void SetDateTimeOfRevoking()
        {
            // Turns the value and unit into a date offset; the .Value of the helper's result is
            // read directly.
            this.DateTimeOfRevoking.Value = ETimeConstructHelper.ToDateOffset(this.TimeValue, this.TimeConstruct).Value;
        }

        /// <summary>
        /// Stores the user's choice on the draft, marks it as set, and clears the admin-policy flag
        /// on the draft's message expiration.
        /// </summary>
        private void SetDraftExpirationSettings(ExpirationMethod eExpirationMethod)
        {
            _draftWrapper.ExpirationMethod = eExpirationMethod;
            _draftWrapper.TimeValue = this.TimeValue;
            _draftWrapper.TimeConstruct = this.TimeConstruct;
            _draftWrapper.ExpirationSet = true;
            _draftWrapper.Message.Expiration.SetAdminPolicyIsUsed(false);
        }

        /// <summary>
        /// The unit and value are stored on the expiration core, while the schedule uses
        /// DateTimeOfRevoking as computed by the last TimeValue or TimeConstruct change.
        /// </summary>
        private void SetMessageWrapperExpirationSettings(ExpirationMethod expirationMethod)
        {
            this._messageWrapper.ExpireStatus.ZivExpirationCore.TimeValue = this.TimeValue;
            this._messageWrapper.ExpireStatus.ZivExpirationCore.TimeConstruct = this.TimeConstruct;
            this._messageWrapper.ExpirRevokeDelete.SetScheduledExpiration(this.DateTimeOfRevoking.Value, expirationMethod);
        }

        private void SetVisibilityOfSaveButton()
        {
            // Hidden, not Collapsed, so the button keeps its layout space while unseen.
            this.VisibilityOfSaveButton.Value =
                (this.ExpirationSetAtStart || this.RevokeTurnedOn) ? Visibility.Visible : Visibility.Hidden;
        }

        private void UndoUserChangesToOriginalValues()
        {
            // Each setter recomputes DateTimeOfRevoking, so after both lines the date matches the
            // restored values.
            this.TimeValue = this._originalTimeValue;
            this.TimeConstruct = this._originalTimeConstruct;
        }
        /// <summary>
        /// For drafts the "now" choice is never read. With revoke on and TimeValue 0 the method
        /// returns false without any prompt, which leads to the undo step.
        /// </summary>
        private bool ShowDraftConfirmation()
        {
            if (RevokeTurnedOn && TimeValue > 0)
            {
                if (IsDelete.Value)
                {
                    if (_melvimexUIController.ShowDeleteWarning(true))
                    {
                        SetDraftExpirationSettings(ExpirationMethod.Delete);
                        return true;
                    }
                }
                else
                {
                    if (_melvimexUIController.ShowRevokeWarning(true))
                    {
                        SetDraftExpirationSettings(ExpirationMethod.Revoke);
                        return true;
                    }
                }
            }
            else if (!RevokeTurnedOn)
            {
                // Turning revoke off asks before clearing the draft's expiration and its
                // admin-policy flag.
                if (_melvimexUIController.ShowCancelScheduledRevokeWarning())
                {
                    _draftWrapper.Message.Expiration.SetAdminPolicyIsUsed(false);
                    _draftWrapper.ExpirationSet = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Four branches when revoke is on: scheduled or immediate, each as delete or revoke. The
        /// warnings get true for a scheduled action and false for an immediate one.
        /// </summary>
        private bool ShowMessageConfirmation()
        {
            if (this.RevokeTurnedOn)
            {
                if (this.ExpirationOnLaterDate.Value)
                {
                    if (this.IsDelete.Value)
                    {
                        if (_melvimexUIController.ShowDeleteWarning(true))
                        {
                            this.SetMessageWrapperExpirationSettings(ExpirationMethod.Delete);
                            return true;
                        }
                    }
                    else
                    {
                        if (_melvimexUIController.ShowRevokeWarning(true))
                        {
                            this.SetMessageWrapperExpirationSettings(ExpirationMethod.Revoke);
                            return true;
                        }
                    }
                }
                else
                {
                    if (this.IsDelete.Value)
                    {
                        if (_melvimexUIController.ShowDeleteWarning(false))
                        {
                            // Immediate actions call the wrapper's Delete or Revoke directly and
                            // store no time settings.
                            _messageWrapper.ExpirRevokeDelete.Delete();
                            return true;
                        }
                    }
                    else
                    {
                        if (_melvimexUIController.ShowRevokeWarning(false))
                        {
                            this._messageWrapper.ExpirRevokeDelete.Revoke();
                            return true;
                        }
                    }
                }
            }
            else
            {
                // Reached whenever revoke is off, whether or not an expiration existed at the
                // start; this method does not read ExpirationSetCorrectly.
                if (_melvimexUIController.ShowCancelScheduledRevokeWarning())
                {
                    this._messageWrapper.ExpirRevokeDelete.CancelScheduledExpiration();
                    return true;
                }
            }
            return false;
        }



        private void MelvimexDialogBase_Closing(object sender, CancelEventArgs e)
        {

        }

        /// <summary>
        /// The Enter key does the same as clicking the Everyone choice, for keyboard users.
        /// </summary>
        private void Everyone_Press_Enter(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.IsDelete.Value = true;
            }
        }
        /// <summary>
        /// The Enter key does the same as clicking the Recipients choice and selects revoke mode.
        /// </summary>
        private void Recipients_Press_Enter(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.IsDelete.Value = false;
            }
        }
    }
}
