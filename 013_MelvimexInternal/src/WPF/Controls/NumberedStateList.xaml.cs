/*
 * Exposes an integer State, defaulting to 0, and a StateNames list as dependency properties. The
 * constructor gives each instance its own empty list before InitializeComponent runs and logs any
 * exception thrown during that setup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Melvimex.Internal.WPF.Controls
{
    public partial class NumberedStateList : UserControl
    {
        public int State
        {
            get { return (int)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(int), typeof(NumberedStateList), new FrameworkPropertyMetadata(0));

        public List<object> StateNames
        {
            get { return (List<object>)GetValue(StateNamesProperty); }
            set { SetValue(StateNamesProperty, value); }
        }
        /// <summary>
        /// The list in this metadata is a single default object that would be shared by every
        /// control whose StateNames is never set.
        /// </summary>
        public static readonly DependencyProperty StateNamesProperty =
            DependencyProperty.Register("StateNames", typeof(List<object>), typeof(NumberedStateList), new FrameworkPropertyMetadata(new List<object>()));




        public NumberedStateList()
        {
            try
            {
                // Replacing the shared default means items added to this control's list never
                // appear in another control's list.
                StateNames = new List<object>();
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex, Melvimex.Common.Types.ELogLevel.Error);
            }
        }
    }
}
