/*
 * Pairs a digits-only value box with an hour/day/week combo box, kept in step with the
 * TimeConstruct and TimeValue dependency properties. The combo box index is cast to
 * TimeConstructType and back, so item order must match the enum's values. A whole-number TimeValue
 * switches the item wording between singular and plural, rebuilding the items while keeping the
 * selection. Initialized fills the plural wording first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Controls
{
    /// <summary>
    /// Interaction logic for TimePeriodSelectorControl.xaml
    /// </summary>
    public partial class TimePeriodSelectorControl : UserControl
    {
        # region Members
        
        /// <summary>
        /// Records which wording the combo box holds now. SetPeriodTextItems updates it each time
        /// it rebuilds the items.
        /// </summary>
        private bool _isSetToSingular = true;

        /// <summary>
        /// Setting TimeConstruct selects the matching item, and choosing an item sets
        /// TimeConstruct, so the two follow each other.
        /// </summary>
        public static readonly DependencyProperty TimeConstructProperty = DependencyProperty.Register(
            nameof(TimeConstruct),
            typeof(TimeConstructType?),
            typeof(TimePeriodSelectorControl),
            new PropertyMetadata(TimeConstructChanged));

        public static readonly DependencyProperty TimeValueProperty = DependencyProperty.Register(
            nameof(TimeValue),
            typeof(double?),
            typeof(TimePeriodSelectorControl),
            new PropertyMetadata(TimeValueChanged));

        public static readonly DependencyProperty TotalWidthProperty = DependencyProperty.Register(
            nameof(TotalWidth),
            typeof(double?),
            typeof(TimePeriodSelectorControl),
            new PropertyMetadata());

        public double TotalWidth
        {
            get { return (double)GetValue(TotalWidthProperty); }
            set { SetValue(TotalWidthProperty, value); }
        }

        public TimeConstructType? TimeConstruct
        {
            get { return (TimeConstructType?)GetValue(TimeConstructProperty); }
            set { SetValue(TimeConstructProperty, value); }
        }

        public double? TimeValue
        {
            get { return (double?)GetValue(TimeValueProperty); }
            set { SetValue(TimeValueProperty, value); }
        }
        # endregion
        
        public TimePeriodSelectorControl()
        {
            InitializeComponent();
        }

        private static void TimeConstructChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var differenceSelector = d as TimePeriodSelectorControl;
            differenceSelector?.TimeConstructHasChanged(e);
        }
        private static void TimeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var differenceSelector = d as TimePeriodSelectorControl;
            differenceSelector?.TimeValueHasChanged(e);
        }

        /// <summary>
        /// Items.Clear in SetPeriodTextItems raises this with SelectedIndex -1. The guard skips
        /// that case, so TimeConstruct keeps its value.
        /// </summary>
        private void PeriodSelector_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (PeriodSelector.SelectedIndex >= 0)
            {
                TimeConstruct = (TimeConstructType)PeriodSelector.SelectedIndex;
            }
        }

        /// <summary>
        /// Blocks any text input that contains a non-digit, so 7 is accepted while a minus sign, a
        /// dot or a letter is rejected.
        /// </summary>
        private void PeriodValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Check if text is not a digit.
            e.Handled = new System.Text.RegularExpressions.Regex("[^0-9]+").IsMatch(e.Text);
        }
        
        private void SetPeriodTextItems(bool singular)
        {
            // Items.Clear drops the selection, so the index is saved and reapplied after the new
            // wording is added. An index of -1, as on the first fill, becomes 0, the first item.
            // For example, week (index 2) stays selected when switching from plural to singular.
            int index = PeriodSelector.SelectedIndex;
            PeriodSelector.Items.Clear();
            if (singular)
            {
                PeriodSelector.Items.Add(ResourceProvider.GetString("melvimexTimePeriodSelectorPeriodHour_Text"));
                PeriodSelector.Items.Add(ResourceProvider.GetString("melvimexTimePeriodSelectorPeriodDay_Text"));
                PeriodSelector.Items.Add(ResourceProvider.GetString("melvimexTimePeriodSelectorPeriodWeek_Text"));
                _isSetToSingular = true;
            }
            else
            {
                PeriodSelector.Items.Add(ResourceProvider.GetString("melvimexTimePeriodSelectorPeriodHourPlural_Text"));
                PeriodSelector.Items.Add(ResourceProvider.GetString("melvimexTimePeriodSelectorPeriodDayPlural_Text"));
                PeriodSelector.Items.Add(ResourceProvider.GetString("melvimexTimePeriodSelectorPeriodWeekPlural_Text"));
                _isSetToSingular = false;
            }

            PeriodSelector.SelectedIndex = index == -1 ? 0 : index;
        }

        private void TimeConstructHasChanged(DependencyPropertyChangedEventArgs e)
        {
            // The new value goes through its string form and Enum.TryParse. A parsed value becomes
            // the combo box index, which raises SelectionChanged and writes the same value back.
            if (e.NewValue != null && Enum.TryParse(e.NewValue.ToString(), out TimeConstructType type))
            {
                PeriodSelector.SelectedIndex = (int)type;
            }
        }

        private void TimeValueHasChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only values whose string form parses as an int change the wording. A value of 1
            // (including 1.0) gives singular, 2 or 0 give plural, and 1.5 leaves the items as they
            // are.
            if (e.NewValue != null && int.TryParse(e.NewValue.ToString(), out int value))
            {
                SetPeriodTextItems(value == 1);
            }
        }

        private void UserControl_Initialized(object sender, System.EventArgs e)
        {
            // The items start in plural wording, and with nothing selected yet the first item is
            // chosen, which sets TimeConstruct to the first enum value through SelectionChanged.
            SetPeriodTextItems(false);
        }
    }
}
