/*
 * Code-behind for a user control that shows a draft's validation actions and lets the user
 * resolve, accept, reject or bulk-dismiss them. Each button handler finds its target from the
 * clicked button: the per-action handlers use the button's DataContext, and Dismiss All uses its
 * Tag. Every handler runs inside CallWrapper.WrapCall. Clicking the grid flips ShowDismissed,
 * which the XAML binds to.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ValidationOverviewControl.xaml
    /// </summary>
    public partial class ValidationOverviewControl : UserControl
    {
        /// <summary>
        /// Draft bound to this control; it is a dependency property so XAML can bind it, and it has
        /// no default beyond null.
        /// </summary>
        public MelvimexDraftWrapper Draft
        {
            get { return (MelvimexDraftWrapper)GetValue(DraftProperty); }
            set { SetValue(DraftProperty, value); }
        }
        
        public static readonly DependencyProperty DraftProperty =
            DependencyProperty.Register("Draft", typeof(MelvimexDraftWrapper), typeof(ValidationOverviewControl), new PropertyMetadata());

        /// <summary>
        /// Defaults to true through the metadata registered in LargeModeProperty.
        /// </summary>
        public bool LargeMode
        {
            get { return (bool)GetValue(LargeModeProperty); }
            set { SetValue(LargeModeProperty, value); }
        }

        public static readonly DependencyProperty LargeModeProperty =
            DependencyProperty.Register("LargeMode", typeof(bool), typeof(ValidationOverviewControl), new PropertyMetadata(true));

        /// <summary>
        /// Get-only, so the instance created in the constructor is the one bindings see for the
        /// control's lifetime; it starts as false.
        /// </summary>
        public NotifyWrapper<bool> ShowDismissed { get; }

        public ValidationOverviewControl()
        {
            try
            {
                // Created before InitializeComponent: the XAML binds ShowDismissed.Value.
                ShowDismissed = new NotifyWrapper<bool>(false, Dispatcher);
                this.InitializeComponent();
            }
            catch(Exception e)
            {
                // Setup failures are logged, not rethrown, so the control is still created,
                // possibly without its XAML content.
                MelvimexCore.Get<ILogger>().LogException(e);
            }
        }

        private void Resolve_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Marks the routed Click event as handled so handlers on enclosing elements don't
                // also react to it.
                e.Handled = true;
                var button = sender as System.Windows.Controls.Button;
                // Only buttons whose DataContext is a validation action wrapper do anything; any
                // other sender is ignored. The Accept and Reject handlers use the same check.
                if (button != null && button.DataContext is WrapperBase<Models.MelvimexValidationAction> wrapper)
                {
                    wrapper.Item.Resolve();
                }
            });
        }

        private void Accept_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                var button = sender as System.Windows.Controls.Button;
                if (button != null && button.DataContext is WrapperBase<Models.MelvimexValidationAction> wrapper)
                {
                    wrapper.Item.Accept();
                }
            });
        }

        private void Reject_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                var button = sender as System.Windows.Controls.Button;
                if (button != null && button.DataContext is WrapperBase<Models.MelvimexValidationAction> wrapper)
                {
                    // Reject maps onto the validation action's Ignore.
                    wrapper.Item.Ignore();
                }
            });
        }

        private void Dismiss_All_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                var button = sender as Button;
                // The draft is read from the button's Tag, not from this control's Draft property.
                if (button?.Tag is MelvimexDraftWrapper draft)
                {
                    // ToList takes a snapshot of the pending violations before filtering to those
                    // that allow ignoring and calling Ignore on each.
                    draft.PendingViolations.ToList().Where(d => d.Item.CanIgnore).Map(d => d.Item.Ignore());
                }
            });
        }

        /// <summary>
        /// Toggles whether dismissed items are shown.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                ShowDismissed.Value = !ShowDismissed.Value;
            });
        }
    }
}
