/*
 * Shows the Content of the first Case whose values match the control's inputs, and falls back to
 * the first Default case when none matches. The inputs Switch and Switch1 through Switch9 are
 * gathered in that order and passed to each case's Compare, which pairs them position by position
 * with the case's Value and Value1 through Value9. Any input change, a replaced case list or
 * initialization re-runs the check. Each case is linked back to this control through
 * SetSwitchControl, so changes to its own properties re-run the check as well. The winning case is
 * marked active and the others inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Melvimex.Internal.WPF.Custom
{
    [ContentProperty(nameof(SwitchContent))]
    public class SwitchControl : ContentControl
    {
        #region Static Fields

        /// <summary>
        /// Every input property uses OnSwitchChanged, so changing any one of them re-evaluates all
        /// cases at once.
        /// </summary>
        public static readonly DependencyProperty Switch1Property = DependencyProperty.Register(nameof(Switch1), typeof(object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch2Property = DependencyProperty.Register(nameof(Switch2), typeof(object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch3Property = DependencyProperty.Register(nameof(Switch3), typeof(object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch4Property = DependencyProperty.Register(nameof(Switch4), typeof(object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch5Property = DependencyProperty.Register(nameof(Switch5), typeof(object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch6Property = DependencyProperty.Register(nameof(Switch6), typeof(object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch7Property = DependencyProperty.Register(nameof(Switch7), typeof(object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch8Property = DependencyProperty.Register(nameof(Switch8), typeof(object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch9Property = DependencyProperty.Register(nameof(Switch9), typeof(object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        /// <summary>
        /// Cases written as XAML children go into this list because it is the content property. The
        /// list created as the metadata default would be a single object shared by every instance,
        /// so the constructor gives each control its own list.
        /// </summary>
        public static readonly DependencyProperty SwitchContentProperty = DependencyProperty.Register(nameof(SwitchContent), typeof(List<Case>), typeof(SwitchControl), new FrameworkPropertyMetadata(new List<Case>(), OnSwitchContentChanged));

        public static readonly DependencyProperty SwitchProperty = DependencyProperty.Register(nameof(Switch), typeof(object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        #endregion

        #region Public Properties

        public object Switch
        {
            get => GetValue(SwitchProperty);
            set => SetValue(SwitchProperty, value);
        }

        public object Switch1
        {
            get => GetValue(Switch1Property);
            set => SetValue(Switch1Property, value);
        }

        public object Switch2
        {
            get => GetValue(Switch2Property);
            set => SetValue(Switch2Property, value);
        }

        public object Switch3
        {
            get => GetValue(Switch3Property);
            set => SetValue(Switch3Property, value);
        }

        public object Switch4
        {
            get => GetValue(Switch4Property);
            set => SetValue(Switch4Property, value);
        }

        public object Switch5
        {
            get => GetValue(Switch5Property);
            set => SetValue(Switch5Property, value);
        }

        public object Switch6
        {
            get => GetValue(Switch6Property);
            set => SetValue(Switch6Property, value);
        }

        public object Switch7
        {
            get => GetValue(Switch7Property);
            set => SetValue(Switch7Property, value);
        }

        public object Switch8
        {
            get => GetValue(Switch8Property);
            set => SetValue(Switch8Property, value);
        }

        public object Switch9
        {
            get => GetValue(Switch9Property);
            set => SetValue(Switch9Property, value);
        }

        public List<Case> SwitchContent
        {
            get => (List<Case>)GetValue(SwitchContentProperty);
            set => SetValue(SwitchContentProperty, value);
        }

        #endregion

        #region Constructors

        public SwitchControl()
        {
            // Assigning a fresh list triggers OnSwitchContentChanged, which at this point finds no
            // cases and sets Content to null.
            SwitchContent = new List<Case>();
            // Cases added from XAML go into the existing list without any property change, so
            // Initialized is where they are linked and first evaluated.
            Initialized += SwitchControl_Initialized;
            IsTabStop = true;
        }

        #endregion

        #region Public Methods

        public void CheckCases()
        {
            var caseContent = default(Case);
            var caseSwitch = SwitchContent;
            if (caseSwitch is not null)
            {
                var data = new List<object>
                {
                    Switch,
                    Switch1,
                    Switch2,
                    Switch3,
                    Switch4,
                    Switch5,
                    Switch6,
                    Switch7,
                    Switch8,
                    Switch9
                };
                // List order breaks ties, and the first matching case wins. A Default with no
                // values set produces no comparisons and so does not match under the default AND
                // method; it is reached only through the fallback, where just the first Default
                // counts.
                caseContent = caseSwitch.FirstOrDefault(c => c.Compare(data)) ?? caseSwitch.FirstOrDefault(c => c is Default);
                // Every other case is given SetActive(false) through Map, and when there is no
                // winner this covers all cases.
                caseSwitch.Where(x => x != caseContent).Map(x => x.SetActive(false));
            }

            if (caseContent is not null)
            {
                // Content is compared by reference, so re-selecting the case already shown changes
                // nothing; only a switch to different content updates Content and marks the case
                // active.
                if (Content != caseContent.Content)
                {
                    Content = caseContent.Content;
                    caseContent.SetActive(true);
                }
            }
            else
            {
                // With no match and no Default, the control shows nothing.
                Content = null;
            }
        }

        #endregion

        #region Private Methods

        private static void OnSwitchContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var switchControl = d as SwitchControl;
            // A replaced list is linked and evaluated again; otherwise the property changes of the
            // new cases would not reach this control.
            switchControl?.UpdateCases();
        }

        private static void OnSwitchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var switchControl = d as SwitchControl;
            switchControl?.CheckCases();
        }

        private void SwitchControl_Initialized(object? sender, EventArgs e)
        {
            UpdateCases();
        }

        private void UpdateCases()
        {
            var cases = SwitchContent;
            // Cases must be linked before evaluation so that later changes to a case's values or
            // content call CheckCases through that case.
            cases?.Map(c => c.SetSwitchControl(this));
            CheckCases();
        }

        #endregion
    }
}
