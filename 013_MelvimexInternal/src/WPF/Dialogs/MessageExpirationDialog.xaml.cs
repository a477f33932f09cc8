using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Common;
using Melvimex.Core;
using Melvimex.Core.Time.Model;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Messages;

#nullable enable
namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    /// Interaction logic for MessageExpirationDialog.xaml
    /// </summary>
    public partial class MessageExpirationDialog : MelvimexDialogBase, INotifyPropertyChanged
    {
        /// <summary>
        /// The draft whose expiration is edited, when the dialog is used for a new message.
        /// </summary>
        private readonly MelvimexDraftWrapper? _draftWrapper;
        /// <summary>
        /// The message whose expiration is edited, when the dialog is used for a message that has been sent.
        /// </summary>
        private readonly MessageWrapper? _messageWrapper;
        /// <summary>
        /// Bool to determine if revoking is turned on or off
        /// </summary>
        private bool _revokeTurnedOn;
        /// <summary>
        /// Captured once in the constructor and restored by UndoUserChangesToOriginalValues.
        /// </summary>
        private readonly TimeConstructType _originalTimeConstruct;
        /// <summary>
        /// The time period selector time contruct.
        /// </summary>
        private TimeConstructType _timeConstruct;
        /// <summary>
        /// The time period selector value.
        /// </summary>
        private double _timeValue;
        /// <summary>
        /// Captured once in the constructor and restored by UndoUserChangesToOriginalValues.
        /// </summary>
        private readonly double _originalTimeValue;
        /// <summary>
        /// What has been selected for the time constructm by the user.
        /// </summary>
        public TimeConstructType TimeConstruct
        {
            get
            {
                return this._timeConstruct;
            }
            set
            {
                // The field must be written before SetDateTimeOfRevoking, which reads the
                // property. PropertyChanged is raised last so listeners see the updated date and
                // validity.
                this._timeConstruct = value;
                SetDateTimeOfRevoking();
                DetermineExpirationSetCorrectly();
                this.OnPropertyChanged("TimeConstruct");
            }
        }

        /// <summary>
        /// The value of the time that has ben inputted by the user.
        /// </summary>
        public double TimeValue
        {
            get
            {
                return this._timeValue;
            }
            set
            {
                // The field must be written before SetDateTimeOfRevoking, which reads the
                // property. PropertyChanged is raised last so listeners see the updated date and
                // validity.
                this._timeValue = value;
                SetDateTimeOfRevoking();
                DetermineExpirationSetCorrectly();
                this.OnPropertyChanged("TimeValue");
            }
        }
        /// <summary>
        /// Wrapper for whether the expiration takes place on a later date instead of now
        /// </summary>
        public NotifyWrapper<bool> ExpirationOnLaterDate { get; set; }
        /// <summary>
        /// Wrapper for the time that the user wants to revoke at.
        /// It will revoke at midnight so that only the user needs to input the number of days
        /// </summary>
        public NotifyWrapper<DateTimeOffset> DateTimeOfRevoking { get; set; }

        /// <summary>
        /// This wrapper is used to determine that the expiration has been set correclty.
        /// If the revoking is turned on and the value is all zeros then the user has probably not selected a valid revoke value.
        /// </summary>
        public NotifyWrapper<bool> ExpirationSetCorrectly { get; set; }
        /// <summary>
        /// Provides a wrapper of a boolean value to a wrapper that updates the User Interface accordingly.
        /// </summary>
        public NotifyWrapper<bool> IsDelete { get; set; }

        /// <summary>
        /// Wrapper for the visibility of the button that the user levavs the dialog with.
        /// If revoking has not been turned on then the dialog can be closed by pressing a close button.
        /// </summary>
        public NotifyWrapper<Visibility> VisibilityOfSaveButton { get; set; }
        /// <summary>
        /// Wrapper for the width of the time selector control.
        /// Updated according the the width of buttons on the dialog.
        /// </summary>
        public NotifyWrapper<double> WidthForTimeSelectorControl { get; set; }

        /// <summary>
        /// Event that notifies that the control of the page has been changed.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// We want to determine that the revoking indeed has been changed to ON at the start
        /// </summary>
        public bool ExpirationSetAtStart
        {
            get
            {
                if (_messageWrapper == null)
                {
                    return _draftWrapper.ExpirationSet;
                }

                return _messageWrapper.ExpireStatus.ScheduledExpirationSet;
            }
        }

        /// <summary>
        /// Fixed by whichever constructor ran. The XAML uses it to choose between the draft panels
        /// and the message panels.
        /// </summary>
        public bool MessageWrapperRevoking => _messageWrapper != null;

        /// <summary>
        /// Updates the visibility of the save button and whether the expiration has been set correctly.
        /// </summary>
        public bool RevokeTurnedOn
        {
            get
            {
                return _revokeTurnedOn;
            }
            set
            {
                _revokeTurnedOn = value;
                SetVisibilityOfSaveButton();
                DetermineExpirationSetCorrectly();
            }
        }

        /// <summary>
        /// Determine if there is already a scheduled expiration to show to the user if they edit the current message again
        /// </summary>
        public bool ScheduledExpirationSet
        {
            // Always false for a draft, so the "Change scheduled date" panel never shows for one.
            get
            {
                if (_messageWrapper == null)
                {
                    return false;
                }

                return _messageWrapper.ExpireStatus.ScheduledExpirationSet;
            }
        }

        /// <summary>
        /// Use this dialog when EDITING a message - eg a message is already shared where expiration is changed with additional service from Melvimex
        /// </summary>
        public MessageExpirationDialog(MessageWrapper message)
        {
            try
            {
                // The wrappers must exist before the property setters below run, because those
                // setters write DateTimeOfRevoking and ExpirationSetCorrectly.
                InitializeNotifyWrappers();
                // Must be assigned before TimeConstruct is set. While RevokeTurnedOn is false,
                // DetermineExpirationSetCorrectly reads ExpirationSetAtStart, which dereferences
                // this wrapper.
                _messageWrapper = message ?? throw new ArgumentNullException(nameof(message));
                var timeConstructType = _messageWrapper?.ExpireStatus.ZivExpirationCore.TimeConstruct;
                // Days is used when no time construct comes back.
                TimeConstruct = timeConstructType ?? TimeConstructType.Day;
                TimeValue = _messageWrapper?.ExpireStatus.ZivExpirationCore.TimeValue ?? 0;
                // RevokeTurnedOn raises no change notification. It is set before
                // InitializeComponent so the toggle's binding reads the loaded value.
                RevokeTurnedOn = _messageWrapper.ExpireStatus.ScheduledExpirationSet;
                // Delete is preselected only when a scheduled expiration exists. Otherwise the
                // dialog opens on recipients.
                IsDelete.Value = _messageWrapper.ExpireStatus.ScheduledExpirationSet
                    && _messageWrapper.ExpireStatus.ZivExpirationCore.EExpirMethod == ExpirationMethod.Delete;
                // Set after RevokeTurnedOn, so the validity computed by the setters above used
                // Now, which is the default false.
                ExpirationOnLaterDate.Value = true;

                // These snapshots are taken after the defaults are applied, so a declined save
                // restores Days/0 when nothing was stored.
                _originalTimeConstruct = this.TimeConstruct;
                _originalTimeValue = this.TimeValue;

                InitializeComponent();
                InitBase();
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex);
            }
        }

        /// <summary>
        /// Use this dialog when CREATING a new message - eg in the draft phase
        /// </summary>
        public MessageExpirationDialog(MelvimexDraftWrapper draft)
        {
            try
            {
                // The wrappers must exist before the property setters below run, because those
                // setters write DateTimeOfRevoking and ExpirationSetCorrectly.
                InitializeNotifyWrappers();
                // Must be assigned before TimeConstruct is set. ExpirationSetAtStart reads this
                // wrapper when RevokeTurnedOn is false.
                _draftWrapper = draft ?? throw new ArgumentNullException(nameof(draft));
                var timeConstructType = _draftWrapper?.TimeConstruct;
                TimeConstruct = timeConstructType ?? TimeConstructType.Day;
                TimeValue = _draftWrapper?.TimeValue ?? 0;
                RevokeTurnedOn = _draftWrapper.ExpirationSet;
                // Unlike the message constructor, this does not check ExpirationSet, so a draft
                // with expiration off can still open on delete.
                IsDelete.Value = _draftWrapper.ExpirationMethod == ExpirationMethod.Delete;
                ExpirationOnLaterDate.Value = true;

                _originalTimeConstruct = this.TimeConstruct;
                _originalTimeValue = this.TimeValue;

                InitializeComponent();
                InitBase();
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex);
            }
        }

        /// <summary>
        /// Updates the Date and time that the message will revoke according to the time picker
        /// </summary>
        private void SetDateTimeOfRevoking()
        {
            // The null-forgiving operator only silences the compiler. Nullable.Value still throws
            // InvalidOperationException if ToDateOffset returns null.
            DateTimeOfRevoking.Value = ETimeConstructHelper.ToDateOffset(TimeValue, TimeConstruct)!.Value;
        }

        /// <summary>
        /// Calls the event propchanged
        /// </summary>
        /// <param name="propertyName">The name of the event that is changing props</param>
        private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Handles the save button which is visible when the revoking is turned ON
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplyButton_Click(object? sender, RoutedEventArgs e)
        {
            // Stays false when the confirmation throws, so a failure is handled the same way as a
            // declined prompt.
            var save = false;
            try
            {
                save = _messageWrapper != null ? ShowMessageConfirmation() : ShowDraftConfirmation();
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex);
            }

            if (save)
            {
                this.Close();
            }
            else
            {
                // Only the time period is reverted. The toggle and the recipients/everyone choice
                // stay as the user left them, and the dialog stays open.
                UndoUserChangesToOriginalValues();
            }
        }

        /// <summary>
        /// Call this everytime we need to save changes from unsent draft
        /// </summary>
        /// <param name="eExpirationMethod"></param>
        private void SetDraftExpirationSettings(ExpirationMethod eExpirationMethod)
        {
            this._draftWrapper.ExpirationMethod = eExpirationMethod;
            this._draftWrapper.TimeValue = TimeValue;
            this._draftWrapper.TimeConstruct = TimeConstruct;
            this._draftWrapper.ExpirationSet = true;
            // Any admin policy flag is cleared, so the user's own settings take effect instead.
            this._draftWrapper.Message.Expiration.SetAdminPolicyIsUsed(false);
        }

        /// <summary>
        /// Used only when the message has been opened in a view
        /// </summary>
        /// <param name="expirationMethod"></param>
        private void SetMessageWrapperExpirationSettings(ExpirationMethod expirationMethod)
        {
            _messageWrapper.ExpireStatus.ZivExpirationCore.TimeValue = TimeValue;
            _messageWrapper.ExpireStatus.ZivExpirationCore.TimeConstruct = TimeConstruct;
            // DateTimeOfRevoking was computed when TimeValue or TimeConstruct last changed, not at
            // the moment of saving.
            _messageWrapper.ExpirRevokeDelete.SetScheduledExpiration(DateTimeOfRevoking.Value, expirationMethod);
        }

        /// <summary>
        /// Change the visibility of the save button
        /// </summary>
        private void SetVisibilityOfSaveButton()
        {
            // Hidden keeps the button's layout space, so the dialog does not change size when the
            // toggle flips.
            this.VisibilityOfSaveButton.Value = this.ExpirationSetAtStart || this.RevokeTurnedOn ? Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Something went wrong and the user made changes.
        /// Reset the changes to the UI component that holds the revoke selected.
        /// </summary>
        private void UndoUserChangesToOriginalValues()
        {
            this.TimeValue = _originalTimeValue;
            this.TimeConstruct = _originalTimeConstruct;
        }

        private bool ShowDraftConfirmation()
        {
            // A draft has no "now" option, so ExpirationOnLaterDate is ignored here. With
            // expiration on and TimeValue 0 or less, no prompt is shown and false is returned.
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
                if (_melvimexUIController.ShowCancelScheduledRevokeWarning())
                {
                    // Turning expiration off clears only ExpirationSet. The method and time values
                    // stay on the draft wrapper.
                    this._draftWrapper.Message.Expiration.SetAdminPolicyIsUsed(false);
                    this._draftWrapper.ExpirationSet = false;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the draft path, TimeValue is not checked here. A period of 0 is kept out by
        /// ExpirationSetCorrectly disabling Save.
        /// </summary>
        private bool ShowMessageConfirmation()
        {
            if (RevokeTurnedOn)
            {
                if (ExpirationOnLaterDate.Value)
                {
                    if (IsDelete.Value)
                    {
                        if (_melvimexUIController.ShowDeleteWarning(true))
                        {
                            SetMessageWrapperExpirationSettings(ExpirationMethod.Delete);
                            return true;
                        }
                    }
                    else
                    {
                        if (_melvimexUIController.ShowRevokeWarning(true))
                        {
                            SetMessageWrapperExpirationSettings(ExpirationMethod.Revoke);
                            return true;
                        }
                    }
                }
                else
                {
                    // The "now" path acts immediately and stores no time value or date on the
                    // message.
                    if (IsDelete.Value)
                    {
                        // false marks an immediate action, as opposed to the true passed for a
                        // scheduled one.
                        if (_melvimexUIController.ShowDeleteWarning(false))
                        {
                            _messageWrapper.ExpirRevokeDelete.Delete();
                            return true;
                        }
                    }
                    else
                    {
                        if (_melvimexUIController.ShowRevokeWarning(false))
                        {
                            _messageWrapper.ExpirRevokeDelete.Revoke();
                            return true;
                        }
                    }
                }
            }
            else
            {
                // Also reached for a message with no schedule. The Save button is only visible
                // then if the user turned expiration on.
                if (_melvimexUIController.ShowCancelScheduledRevokeWarning())
                {
                    _messageWrapper.ExpirRevokeDelete.CancelScheduledExpiration();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Initialize the notify wrappers that control the graphical display of the dialog
        /// </summary>
        private void InitializeNotifyWrappers()
        {
            IsDelete = new NotifyWrapper<bool>(this.Dispatcher);
            ExpirationOnLaterDate = new NotifyWrapper<bool>(this.Dispatcher);
            DateTimeOfRevoking = new NotifyWrapper<DateTimeOffset>(this.Dispatcher);
            ExpirationSetCorrectly = new NotifyWrapper<bool>(this.Dispatcher);
            WidthForTimeSelectorControl = new NotifyWrapper<double>(this.Dispatcher);
            VisibilityOfSaveButton = new NotifyWrapper<Visibility>(this.Dispatcher);
        }

        /// <summary>
        /// Determine that the user has indeed created a valid revoke,e e. revoking is ON and the time value is greater than 0.
        /// If not then the save button will not be accessible to the user.
        /// </summary>
        private void DetermineExpirationSetCorrectly()
        {
            // && binds tighter than ||, so this reads as (on, later, TimeValue > 0) or (on, now)
            // or (off and expiration set at start). Turning expiration off is only valid when
            // there was one to cancel. With expiration on, Later selected and TimeValue 0, the
            // result is false and Save stays disabled.
            ExpirationSetCorrectly.Value =
                (RevokeTurnedOn && ExpirationOnLaterDate.Value && TimeValue > 0) ||
                (RevokeTurnedOn && !ExpirationOnLaterDate.Value) ||
                (!RevokeTurnedOn) && ExpirationSetAtStart;
        }

        /// <summary>
        /// Handles when the Everyone option is selected to revoke/delete.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Everyone_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsDelete.Value = true;
        }

        /// <summary>
        /// What happens when the user changes the border on the method of message expiration to Later
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Later_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExpirationOnLaterDate.Value = true;
            // ExpirationOnLaterDate is a wrapper outside the property setters, so validity has to
            // be recomputed by hand here.
            DetermineExpirationSetCorrectly();
        }

        /// <summary>
        /// What happens when the user sets the method of message expiration to Now
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Now_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExpirationOnLaterDate.Value = false;
            // Choosing Now makes expiration valid without a period, because TimeValue is not
            // checked on this branch.
            DetermineExpirationSetCorrectly();
        }
        /// <summary>
        /// Handles when the Recipients option is selected to revoke/delete.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Recipients_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsDelete.Value = false;
        }
        /// <summary>
        /// This updates the width of the time selector component to be less than or equal to the width of the borders / buttons on the dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BorderButton_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            var borderControl = sender as Border;

            // A width of zero is ignored, as for a border not yet laid out, so the selector keeps
            // its last width.
            if (borderControl != null && borderControl.ActualWidth != 0)
            {
                this.WidthForTimeSelectorControl.Value = borderControl.ActualWidth;
            }
        }

        private void MelvimexDialogBase_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Everyone_Press_Enter(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                IsDelete.Value = true;
            }
        }

        private void Recipients_Press_Enter(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                IsDelete.Value = false;
            }
        }
    }
}
