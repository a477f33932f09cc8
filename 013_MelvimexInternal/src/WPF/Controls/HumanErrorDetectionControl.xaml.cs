/*
 * Code-behind for a control that exposes a list of human-error actions as a bindable dependency
 * property and lets the user dismiss one by clicking its icon. The handler takes the action from
 * the clicked icon's DataContext and calls IgnoreHumanErrorAction on it, without marking the mouse
 * event handled.
 */
using System.Windows;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;
using Melvimex.Internal.Models;

namespace Melvimex.Internal.WPF.Controls
{
    public partial class HumanErrorDetectionControl
    {
        /// <summary>
        /// Registered with empty PropertyMetadata, so the default is null and no change callback
        /// runs; the list comes only from whatever is bound or assigned.
        /// </summary>
        public static readonly DependencyProperty HumanErrorDetectionActionProperty = DependencyProperty.Register(
            nameof(HumanErrorDetectionAction)
            , typeof(System.Collections.Generic.List<MelvimexHumanErrorAction>)
            , typeof(HumanErrorDetectionControl)
            , new PropertyMetadata());

        public System.Collections.Generic.List<MelvimexHumanErrorAction> HumanErrorDetectionAction
        {
            get => (System.Collections.Generic.List<MelvimexHumanErrorAction>)GetValue(HumanErrorDetectionActionProperty);
            set => SetValue(HumanErrorDetectionActionProperty, value);
        }

        public HumanErrorDetectionControl()
        {
            InitializeComponent();
        }

        private void PackIcon_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only an icon whose DataContext is a MelvimexHumanErrorAction reacts. Any other sender
            // or context leaves the click unhandled.
            if (sender is PackIcon packicon 
                && packicon.DataContext is MelvimexHumanErrorAction action) {
                action.IgnoreHumanErrorAction();
            }
        }
    }
}
