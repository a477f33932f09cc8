/*
 * Chooses which of several Case objects supplies a ContentControl's content, in the way a switch
 * statement picks a branch. SwitchControl holds up to ten switch values (Switch to Switch9) and a
 * list of Cases, and each Case holds up to ten match values (Value to Value9) plus the content to
 * show. CheckCases compares values position by position, shows the first matching Case or else the
 * first Default, and updates each Case's Activated flag. Cases learn their owner through
 * SetSwitchControl, called from UpdateCases. Any change to a switch value, or to a Case's values,
 * content or comparison settings, reruns CheckCases.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Melvimex.Internal.WPF.Custom
{
    /// <summary>
    /// How a Case combines its per-position match results: AND needs all of them, OR needs any, XOR
    /// folds them pairwise, and NOR needs none.
    /// </summary>
    public enum ECaseCompare
    {
        AND, OR, XOR, NOR
    }

    /// <summary>
    /// With this attribute, the XAML content of a Case element becomes its Content.
    /// </summary>
    [ContentProperty("Content")]
    public class Case : FrameworkContentElement
    {
        /// <summary>
        /// Outside callers can only read it. SetActive changes it and raises ActivatedChanged when
        /// the value flips. Its change callback also reruns the owner's CheckCases.
        /// </summary>
        public static readonly DependencyProperty ActivatedProperty =
            DependencyProperty.Register("Activated", typeof(bool), typeof(Case), new FrameworkPropertyMetadata(false, OnStringCompareChanged));

        /// <summary>
        /// Defaults to AND.
        /// </summary>
        public static readonly DependencyProperty CompareMethodProperty =
            DependencyProperty.Register("CompareMethod", typeof(ECaseCompare), typeof(Case), new FrameworkPropertyMetadata(ECaseCompare.AND, OnStringCompareChanged));

        /// <summary>
        /// The object the owning SwitchControl shows when this case is chosen.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(OnContentChanged));

        /// <summary>
        /// Defaults to true. When true, values that are not Equal still match if their ToString
        /// results are equal, so the int 5 matches the string "5".
        /// </summary>
        public static readonly DependencyProperty StringCompareProperty =
            DependencyProperty.Register("StringCompare", typeof(bool), typeof(Case), new FrameworkPropertyMetadata(true, OnStringCompareChanged));

        /// <summary>
        /// The shared DefaultValue instance marks a slot as unset, and unset slots are left out of
        /// the comparison. A null value counts as set and matches only a null switch value.
        /// </summary>
        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register("Value1", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value2Property =
            DependencyProperty.Register("Value2", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value3Property =
            DependencyProperty.Register("Value3", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value4Property =
            DependencyProperty.Register("Value4", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value5Property =
            DependencyProperty.Register("Value5", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value6Property =
            DependencyProperty.Register("Value6", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value7Property =
            DependencyProperty.Register("Value7", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value8Property =
            DependencyProperty.Register("Value8", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        public static readonly DependencyProperty Value9Property =
            DependencyProperty.Register("Value9", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        /// <summary>
        /// Paired with SwitchControl.Switch, just as Value1 to Value9 pair with Switch1 to Switch9.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(Object), typeof(Case), new FrameworkPropertyMetadata(new DefaultValue(), OnCaseChanged));

        /// <summary>
        /// Bubbling event raised by SetActive whenever Activated actually changes.
        /// </summary>
        public static readonly RoutedEvent ActivatedChangedEvent =
            EventManager.RegisterRoutedEvent("ActivatedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Case));

        /// <summary>
        /// Owner set by SetSwitchControl. While it is null, value changes trigger no re-evaluation.
        /// </summary>
        private SwitchControl _control;

        public bool Activated
        {
            get => (bool)GetValue(ActivatedProperty);
            private set => SetValue(ActivatedProperty, value);
        }
        public ECaseCompare CompareMethod
        {
            get => (ECaseCompare)GetValue(CompareMethodProperty);
            set => SetValue(CompareMethodProperty, value);
        }
        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
        public bool StringCompare
        {
            get => (bool)GetValue(StringCompareProperty);
            set => SetValue(StringCompareProperty, value);
        }
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        public object Value1
        {
            get => GetValue(Value1Property);
            set => SetValue(Value1Property, value);
        }
        public object Value2
        {
            get => GetValue(Value2Property);
            set => SetValue(Value2Property, value);
        }
        public object Value3
        {
            get => GetValue(Value3Property);
            set => SetValue(Value3Property, value);
        }
        public object Value4
        {
            get => GetValue(Value4Property);
            set => SetValue(Value4Property, value);
        }
        public object Value5
        {
            get => GetValue(Value5Property);
            set => SetValue(Value5Property, value);
        }
        public object Value6
        {
            get => GetValue(Value6Property);
            set => SetValue(Value6Property, value);
        }
        public object Value7
        {
            get => GetValue(Value7Property);
            set => SetValue(Value7Property, value);
        }
        public object Value8
        {
            get => GetValue(Value8Property);
            set => SetValue(Value8Property, value);
        }
        public object Value9
        {
            get => GetValue(Value9Property);
            set => SetValue(Value9Property, value);
        }

        public event RoutedEventHandler ActivatedChanged
        {
            add => AddHandler(ActivatedChangedEvent, value);
            remove => RemoveHandler(ActivatedChangedEvent, value);
        }
        /// <summary>
        /// Pairs Value to Value9 with data by position, drops unset slots, compares each pair and
        /// combines the results by CompareMethod. A case with no set value gives a single false and
        /// never matches. For example, with Value=1, Value1 unset, Value2="a" and data [1, x, "b"],
        /// the results are [true, false]: AND gives false and OR gives true. For XOR, three trues
        /// fold as true^true=false, then false^true=true.
        /// </summary>
        public bool Compare(List<object> data)
        {
            var compare = CompareMethod;
            var values = new List<object>() { Value, Value1, Value2, Value3, Value4, Value5, Value6, Value7, Value8, Value9 }
                .Zip(data, (a, b) => Tuple.Create(a, b))
                .Where(t => !(t.Item1 is DefaultValue))
                .Select(t => Compare(t.Item1, t.Item2))
                .DefaultIfEmpty(false)
                .ToList();
            // NOR holds only when no result is true, so it is not folded pairwise.
            if (compare == ECaseCompare.NOR)
            {
                return !values.Any(v => v);
            }
            // The fold is pairwise.
            return values.Aggregate((a, b) => Aggregate(a, b, compare));
        }

        /// <summary>
        /// Does nothing when the state is unchanged, so ActivatedChanged fires only on a real
        /// transition.
        /// </summary>
        public void SetActive(bool active)
        {
            if (Activated != active)
            {
                Activated = active;
                RaiseActivatedChangedEvent();
            }
        }
        /// <summary>
        /// Records the owner whose CheckCases this case triggers and sets the owner's IsTabStop to
        /// true.
        /// </summary>
        public void SetSwitchControl(SwitchControl control)
        {
            _control = control;
            _control.IsTabStop = true;
        }

        /// <summary>
        /// A change in any match value re-evaluates the owner, so a Case can be bound and switch
        /// content live.
        /// </summary>
        private static void OnCaseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Case s)
            {
                s.UpdateSwitch();
            }
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Case s)
            {
                s.UpdateSwitch();
            }
        }

        private static void OnStringCompareChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Case s)
            {
                s.UpdateSwitch();
            }
        }
        /// <summary>
        /// One binary step of the fold in Compare. The NOR branch gives true only when both inputs
        /// are false, but Compare returns NOR results before folding. Any enum value not listed
        /// falls back to AND.
        /// </summary>
        private bool Aggregate(bool a, bool b, ECaseCompare compare)
        {
            switch (compare)
            {
                case ECaseCompare.AND:
                    return a && b;
                case ECaseCompare.OR:
                    return a || b;
                case ECaseCompare.XOR:
                    return a ^ b;
                case ECaseCompare.NOR:
                    if (!a)
                    {
                        return !b;
                    }
                    return false;
            }

            return a && b;
        }

        /// <summary>
        /// Null matches only null. Otherwise Equals is tried first and then, if StringCompare is
        /// set, ToString equality. For example, case value 5 (int) against switch value 5L (long)
        /// fails Equals but gives "5" on both sides, so it matches only when StringCompare is true.
        /// </summary>
        private bool Compare(object caseData, object switchData)
        {
            object a = caseData;
            if (a == null)
            {
                if (switchData == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            if (switchData == null)
            {
                return false;
            }

            if (a.Equals(switchData))
            {
                return true;
            }

            if (StringCompare)
            {
                if (a.ToString() == switchData.ToString())
                {
                    return true;
                }
            }

            return false;
        }

        private void RaiseActivatedChangedEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(ActivatedChangedEvent);
            RaiseEvent(args);
        }

        /// <summary>
        /// Does nothing until an owner has been assigned.
        /// </summary>
        private void UpdateSwitch()
        {
            if (_control != null)
            {
                _control.CheckCases();
            }
        }

        /// <summary>
        /// Private marker type for unset value slots. Outside code cannot name it, so only a slot
        /// left at its default is seen as unset.
        /// </summary>
        private class DefaultValue
        {
        }
    }

    /// <summary>
    /// CheckCases picks the first Default when no case matches. A Default still takes part in the
    /// normal match pass, so one with values set can match by them, while one without values never
    /// matches there.
    /// </summary>
    public class Default : Case
    {
    }

    /// <summary>
    /// With this attribute, Case elements written as XAML children go into the SwitchContent list.
    /// </summary>
    [ContentProperty("SwitchContent")]
    public class SwitchControl : ContentControl
    {
        /// <summary>
        /// Has no default value, so an unset switch is null and matches a null case value at the
        /// same position. Every change reruns CheckCases.
        /// </summary>
        public static readonly DependencyProperty Switch1Property =
            DependencyProperty.Register("Switch1", typeof(Object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch2Property =
            DependencyProperty.Register("Switch2", typeof(Object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch3Property =
            DependencyProperty.Register("Switch3", typeof(Object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch4Property =
            DependencyProperty.Register("Switch4", typeof(Object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch5Property =
            DependencyProperty.Register("Switch5", typeof(Object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch6Property =
            DependencyProperty.Register("Switch6", typeof(Object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch7Property =
            DependencyProperty.Register("Switch7", typeof(Object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch8Property =
            DependencyProperty.Register("Switch8", typeof(Object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public static readonly DependencyProperty Switch9Property =
            DependencyProperty.Register("Switch9", typeof(Object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        /// <summary>
        /// The default list in the metadata is one instance shared by all controls. The constructor
        /// gives each control its own list.
        /// </summary>
        public static readonly DependencyProperty SwitchContentProperty =
            DependencyProperty.Register("SwitchContent", typeof(List<Case>), typeof(SwitchControl), new FrameworkPropertyMetadata(new List<Case>(), OnSwitchContentChanged));

        public static readonly DependencyProperty SwitchProperty =
            DependencyProperty.Register("Switch", typeof(Object), typeof(SwitchControl), new FrameworkPropertyMetadata(OnSwitchChanged));

        public SwitchControl()
            : base()
        {
            // Each control gets its own list here, so Cases added in XAML do not collect in the
            // shared default.
            SwitchContent = new List<Case>();
            // Adding Cases to the list raises no property change, so Initialized runs UpdateCases
            // once XAML has filled it.
            Initialized += SwitchControl_Initialized;
            IsTabStop = true;
        }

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

        /// <summary>
        /// The first pass asks every case in list order and takes the first match, and only when
        /// none matches is the first Default used. Every other case goes to SetActive(false)
        /// through Map. A null list, or no match and no Default, sets Content to null.
        /// </summary>
        public void CheckCases()
        {
            Case caseContent = null;

            var list = SwitchContent;
            if (list != null)
            {
                // The order fixes the pairing: Switch is compared with Value, Switch1 with Value1,
                // and so on.
                var data = new List<object>() { Switch, Switch1, Switch2, Switch3, Switch4, Switch5, Switch6, Switch7, Switch8, Switch9 };
                caseContent = list.FirstOrDefault(c => c.Compare(data));
                if (caseContent == null)
                {
                    caseContent = list.FirstOrDefault(c => c is Default);
                }

                list.Where(x => x != caseContent).Map(x => x.SetActive(false));
            }

            if (caseContent != null)
            {
                // Content is compared by reference. The chosen case is activated only when its
                // content is newly shown, so choosing the same content again raises no second
                // ActivatedChanged.
                if (Content != caseContent.Content)
                {
                    Content = caseContent.Content;
                    caseContent.SetActive(true);
                }
            }
            else
            {
                Content = null;
            }
        }

        private static void OnSwitchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SwitchControl s)
            {
                s.CheckCases();
            }
        }

        /// <summary>
        /// Replacing the whole list assigns this control as owner of the new Cases and
        /// re-evaluates.
        /// </summary>
        private static void OnSwitchContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SwitchControl s)
            {
                s.UpdateCases();
            }
        }

        private void OnCaseCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCases();
        }

        private void SwitchControl_Initialized(object sender, EventArgs e)
        {
            UpdateCases();
        }

        /// <summary>
        /// Makes this control the owner of every case, so their changes call back into CheckCases,
        /// and then re-evaluates at once.
        /// </summary>
        private void UpdateCases()
        {
            var collection = SwitchContent;
            if (collection != null)
            {
                collection.Map(c => c.SetSwitchControl(this));
            }

            CheckCases();
        }
    }
}
