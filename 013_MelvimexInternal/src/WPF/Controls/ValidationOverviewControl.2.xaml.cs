/*
 * Code-behind for a WPF control that lists a draft's validation violations and lets the user act
 * on them. Draft and LargeMode are dependency properties, and ShowDismissed is a notifying flag
 * that the grid click flips. The Accept, Reject and Resolve handlers take the action from the
 * clicked button's DataContext and call Accept, Ignore or Resolve on it. Dismiss All reads the
 * draft from the button's Tag. Every handler runs inside CallWrapper.WrapCall, and the button
 * handlers mark the routed event as handled.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ValidationOverviewControl.xaml
    /// </summary>
    public partial class ValidationOverviewControl : UserControl
    {
        public static readonly DependencyProperty DraftProperty = DependencyProperty.Register(nameof(Draft), typeof(MelvimexDraftWrapper), typeof(ValidationOverviewControl), new PropertyMetadata());
        /// <summary>
        /// The default is true, so the control starts in large mode unless a binding or setter says
        /// otherwise.
        /// </summary>
        public static readonly DependencyProperty LargeModeProperty = DependencyProperty.Register(nameof(LargeMode), typeof(bool), typeof(ValidationOverviewControl), new PropertyMetadata(true));

        /// <summary>
        /// Starts false and is bound to the control's Dispatcher. If its creation throws, the
        /// constructor logs the error and the field stays null.
        /// </summary>
        readonly NotifyWrapper<bool> _showDismissed;

        public MelvimexDraftWrapper Draft
        {
            get
            {
                return (MelvimexDraftWrapper)GetValue(DraftProperty);
            }
            set
            {
                SetValue(DraftProperty, value);
            }
        }
        public bool LargeMode
        {
            get
            {
                return (bool)GetValue(LargeModeProperty);
            }
            set
            {
                SetValue(LargeModeProperty, value);
            }
        }

        public NotifyWrapper<bool> ShowDismissed => _showDismissed;

        public ValidationOverviewControl()
        {
            try
            {
                // Both steps share one try block. An exception, including one from XAML loading,
                // is logged instead of rethrown, so the control can still be constructed
                // half-initialized.
                _showDismissed = new NotifyWrapper<bool>(false, Dispatcher);
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        private void Accept_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                // Senders that are not a Button, and buttons whose DataContext is not a wrapped
                // MelvimexValidationAction, are silently ignored.
                if (sender is Button button && button.DataContext is WrapperBase<MelvimexValidationAction> validationAction)
                    validationAction.Item.Accept();
            });
        }

        private void Dismiss_All_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                // The draft comes from the button's Tag, not from the control's Draft property, so
                // each button can target its own draft.
                var draft = (sender as Button).Tag as MelvimexDraftWrapper;
                // ToList copies PendingViolations before any Ignore call, so Ignore calls that
                // change the collection do not disturb the loop. Only violations whose CanIgnore
                // is true are ignored.
                if (draft != null)
                    draft.PendingViolations.ToList().Where(d => d.Item.CanIgnore).Map(d => d.Item.Ignore());
            });
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Unlike the button handlers, this does not set Handled, so the mouse event keeps
                // routing after the toggle.
                ShowDismissed.Value = !_showDismissed.Value;
            });
        }


        private void Reject_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                // Reject on one entry calls Ignore, which is the same call Dismiss All makes for
                // each ignorable violation.
                if (sender is Button button && button.DataContext is WrapperBase<MelvimexValidationAction> validationAction)
                    validationAction.Item.Ignore();
            });
        }

        private void Resolve_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                if (sender is Button button && button.DataContext is WrapperBase<MelvimexValidationAction> validationAction)
                    validationAction.Item.Resolve();
            });
        }
    }
}
