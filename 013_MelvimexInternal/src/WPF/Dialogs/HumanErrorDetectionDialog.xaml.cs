/*
 * Shows the human-error actions recorded on an email message and keeps the list in step as actions
 * are removed from the message. The constructor copies the message's current actions into a
 * bindable collection and subscribes to the message's change notifications. Each notification
 * about human-error actions prunes local entries whose Details no longer appear on the message.
 * Clicking the primary button unsubscribes from the message and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Localization.Provider;
using Microsoft.Win32;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.WPF.Dialogs
{
    public partial class HumanErrorDetectionDialog : MelvimexDialogBase
    {
        public ObservableCollection<MelvimexHumanErrorAction> MelvimexHumanErrorActions { get; } = new ObservableCollection<MelvimexHumanErrorAction>();

        private readonly IMelvimexMessageOutlookEmail _melvimexMessage;

        public HumanErrorDetectionDialog(IMelvimexMessageOutlookEmail melvimexMessage) : base()
        {
            // The initializer's empty collection is replaced here by a new collection holding the
            // message's current actions, so later changes to the message's own list do not reach
            // the bound view by themselves.
            MelvimexHumanErrorActions = new ObservableCollection<MelvimexHumanErrorAction>(melvimexMessage.HumanErrorDetection.MelvimexHumanErrorActions);
            _melvimexMessage = melvimexMessage;
            // Subscribed before InitializeComponent, so changes during setup are already tracked;
            // the primary-button handler removes this subscription.
            _melvimexMessage.PropertyChanged += MelvimexMessage_PropertyChanged;

            InitializeComponent();
        }

        private void MelvimexDialogBase_PrimaryButtonClicked(object sender, EventArgs e)
        {
            // Unsubscribing first means later changes to the message no longer call into this
            // dialog once it has closed.
            _melvimexMessage.PropertyChanged -= MelvimexMessage_PropertyChanged;
            this.Close();
        }

        private void MelvimexMessage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the human-error actions matter here; other property notifications
            // are ignored.
            if (e.ChangedProperty == EPropertyChanged.MelvimexEmailHumanErrorActions)
            {
                if (sender is IMelvimexMessageOutlookEmail melvimexMessage)
                {
                    try
                    {
                        // Matching is by Details, not by reference, and only removals are applied;
                        // new actions on the message are never added. Example: local A, B, C and
                        // message A, C leaves B in the list, so B is removed. ToList takes a
                        // snapshot first, because removing from the collection while enumerating
                        // it would throw.
                        var removedItems = MelvimexHumanErrorActions.Where(z => melvimexMessage.HumanErrorDetection.MelvimexHumanErrorActions.Any(m => m.Details == z.Details) is false).ToList();
                        if (removedItems.Count > 0)
                        {
                            removedItems.ForEach(r =>
                            {
                                MelvimexHumanErrorActions.Remove(r);
                            });
                        }
                    }

                    catch (Exception ex)
                    {
                        // A failure while pruning is logged and swallowed, so the notification
                        // from the message does not fail.
                        MelvimexCore.Get<ILogger>().LogException(ex);
                    }
                }
            }
        }
    }
}
