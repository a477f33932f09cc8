using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace Melvimex.Internal.WPF.Custom
{
    /// <summary>
    /// Represents a single case within the <see cref="SwitchControl"/>.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Case : FrameworkContentElement
    {
        #region Static Fields

        public static readonly RoutedEvent ActivatedChangedEvent = EventManager.RegisterRoutedEvent(nameof(ActivatedChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Case));

        /// <summary>
        /// Changes to Activated also call UpdateSwitch, which re-runs the owner's CheckCases,
        /// including when SetActive is called from inside CheckCases.
        /// </summary>
        public static readonly DependencyProperty ActivatedProperty = DependencyProperty.Register(nameof(Activated), typeof(bool), typeof(Case), new FrameworkPropertyMetadata(false, OnStringCompareChanged));

        public static readonly DependencyProperty CompareMethodProperty = DependencyProperty.Register(nameof(CompareMethod), typeof(ECaseCompare), typeof(Case), new FrameworkPropertyMetadata(ECaseCompare.AND, OnStringCompareChanged));

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(nameof(Content), typeof(object), typeof(Case), new FrameworkPropertyMetadata(OnContentChanged));

        public static readonly DependencyProperty StringCompareProperty = DependencyProperty.Register(nameof(StringCompare), typeof(bool), typeof(Case), new FrameworkPropertyMetadata(true, OnStringCompareChanged));

        /// <summary>
        /// Unset values hold a private DefaultValue marker. This lets an explicit null still take
        /// part in matching, while unset values are skipped.
        /// </summary>
        public static readonly DependencyProperty Value1Property = DependencyProperty.Register(nameof(Value1), typeof(object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value2Property = DependencyProperty.Register(nameof(Value2), typeof(object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value3Property = DependencyProperty.Register(nameof(Value3), typeof(object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value4Property = DependencyProperty.Register(nameof(Value4), typeof(object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value5Property = DependencyProperty.Register(nameof(Value5), typeof(object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value6Property = DependencyProperty.Register(nameof(Value6), typeof(object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value7Property = DependencyProperty.Register(nameof(Value7), typeof(object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value8Property = DependencyProperty.Register(nameof(Value8), typeof(object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value9Property = DependencyProperty.Register(nameof(Value9), typeof(object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));
        /// <summary>
        /// Set by SetSwitchControl. Until then, property changes don't re-evaluate any switch.
        /// </summary>
        private SwitchControl _control;

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when <see cref="Activated"/> changes.
        /// </summary>
        public event RoutedEventHandler ActivatedChanged
        {
            add => AddHandler(ActivatedChangedEvent, value);
            remove => RemoveHandler(ActivatedChangedEvent, value);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the indication whether the case is active or not.
        /// </summary>
        public bool Activated
        {
            get => (bool)GetValue(ActivatedProperty);
            private set => SetValue(ActivatedProperty, value);
        }

        /// <summary>
        /// Determines the method of comparing the inputs from the parent <see cref="SwitchControl"/> with this case.
        /// Default value is <see cref="ECaseCompare.AND"/>.
        /// </summary>
        public ECaseCompare CompareMethod
        {
            get => (ECaseCompare)GetValue(CompareMethodProperty);
            set => SetValue(CompareMethodProperty, value);
        }

        /// <summary>
        /// The control that is being shown when the case matches.
        /// </summary>
        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>
        /// Determines whether to compare strings by ToString or not, when the values are equal this value will be ignored.
        /// Default value is true.
        /// </summary>
        public bool StringCompare
        {
            get => (bool)GetValue(StringCompareProperty);
            set => SetValue(StringCompareProperty, value);
        }

        /// <summary>
        /// An input on which the case should match in order to display the control as the content of the switch.
        /// </summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// An input on which the case should match in order to display the control as the content of the switch.
        /// </summary>
        public object Value1
        {
            get => GetValue(Value1Property);
            set => SetValue(Value1Property, value);
        }

        /// <summary>
        /// An input on which the case should match in order to display the control as the content of the switch.
        /// </summary>
        public object Value2
        {
            get => GetValue(Value2Property);
            set => SetValue(Value2Property, value);
        }

        /// <summary>
        /// An input on which the case should match in order to display the control as the content of the switch.
        /// </summary>
        public object Value3
        {
            get => GetValue(Value3Property);
            set => SetValue(Value3Property, value);
        }

        /// <summary>
        /// An input on which the case should match in order to display the control as the content of the switch.
        /// </summary>
        public object Value4
        {
            get => GetValue(Value4Property);
            set => SetValue(Value4Property, value);
        }

        /// <summary>
        /// An input on which the case should match in order to display the control as the content of the switch.
        /// </summary>
        public object Value5
        {
            get => GetValue(Value5Property);
            set => SetValue(Value5Property, value);
        }

        /// <summary>
        /// An input on which the case should match in order to display the control as the content of the switch.
        /// </summary>
        public object Value6
        {
            get => GetValue(Value6Property);
            set => SetValue(Value6Property, value);
        }

        /// <summary>
        /// An input on which the case should match in order to display the control as the content of the switch.
        /// </summary>
        public object Value7
        {
            get => GetValue(Value7Property);
            set => SetValue(Value7Property, value);
        }

        /// <summary>
        /// An input on which the case should match in order to display the control as the content of the switch.
        /// </summary>
        public object Value8
        {
            get => GetValue(Value8Property);
            set => SetValue(Value8Property, value);
        }

        /// <summary>
        /// An input on which the case should match in order to display the control as the content of the switch.
        /// </summary>
        public object Value9
        {
            get => GetValue(Value9Property);
            set => SetValue(Value9Property, value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Pairs each set value with the switch input at the same position and folds the results
        /// left to right with CompareMethod. For example, Value=1 and Value1=2 against inputs 1 and
        /// 3 give [true, false]: AND gives false, while OR and XOR give true.
        /// </summary>
        public bool Compare(List<object> data)
        {
            var method = CompareMethod;
            var value = Value;
            var cases = new List<object> { value, Value1, Value2, Value3, Value4, Value5, Value6, Value7, Value8, Value9 };
            // Zip stops at the shorter list. Both lists hold ten entries.
            var diplPowerSet = cases.Zip(data, (a, b) => Tuple.Create(a, b)).Where(t => !(t.Item1 is DefaultValue));
            // A case with no values set yields a single false.
            var results = diplPowerSet.Select(t => Compare(t.Item1, t.Item2)).DefaultIfEmpty(false).ToList();
            // NOR holds only when no result is true, so it is handled here as the negation of
            // any match rather than folded pairwise.
            return method == ECaseCompare.NOR ? !results.Any(r => r) : results.Aggregate((a, b) => Aggregate(a, b, method));
        }

        public void SetActive(bool active)
        {
            if (Activated != active)
            {
                // The event fires only on an actual change.
                Activated = active;
                RaiseActivatedChangedEvent();
            }
        }

        public void SetSwitchControl(SwitchControl control)
        {
            _control = control;
            _control.IsTabStop = true;
        }

        #endregion

        #region Private Methods

        private static void OnCaseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as Case;
            c?.UpdateSwitch();
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as Case;
            c?.UpdateSwitch();
        }

        private static void OnStringCompareChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as Case;
            c?.UpdateSwitch();
        }

        private bool Aggregate(bool a, bool b, ECaseCompare compare)
        {
            // Any method other than NOR, OR or XOR, AND included, falls through to AND.
            return compare switch
            {
                ECaseCompare.NOR => !a && !b,
                ECaseCompare.OR => a || b,
                ECaseCompare.XOR => a != b,
                _ => a && b,
            };
        }

        private bool Compare(object caseData, object switchData)
        {
            // Two nulls match, and a null against a non-null never does.
            bool caseIsNull = caseData is null;
            bool switchIsNull = switchData is null;
            if (caseIsNull && switchIsNull)
            {
                return true;
            }

            if (caseIsNull || switchIsNull)
            {
                return false;
            }

            // With StringCompare on, values of different types can still match by text, e.g.
            // Value="1" written in XAML is a string and matches a bound int 1.
            return caseData.Equals(switchData) || (StringCompare && caseData.ToString() == switchData.ToString());
        }

        private void RaiseActivatedChangedEvent()
        {
            var ev = new RoutedEventArgs(ActivatedChangedEvent);
            RaiseEvent(ev);
        }

        private void UpdateSwitch()
        {
            _control?.CheckCases();
        }

        /// <summary>
        /// Marker type for a value that was never set. Only its type is checked.
        /// </summary>
        private class DefaultValue
        {
        }

        #endregion
    }

    /// <summary>
    /// Fallback case, chosen by type when no case matches.
    /// </summary>
    public class Default : Case
    {
        #region Constructors

        public Default() : base()
        {
        }

        #endregion
    }
}
