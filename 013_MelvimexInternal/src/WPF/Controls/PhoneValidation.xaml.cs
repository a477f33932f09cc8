/*
 * Combines a country combo box and a phone text box, checks the entered number with the bound
 * IMelvimexPhoneValidation and reports the outcome through INotifyDataErrorInfo. Changes to
 * PhoneNumber or UsersRegion reach instance handlers through dependency-property callbacks, but
 * only while the control is enabled. These handlers derive the region from the number, run the
 * async check and move the combo box to that region's index. A successful check writes back
 * UsersRegion, PhoneNumberIsValid and the formatted PhoneNumber, then raises ErrorsChanged so
 * bindings call GetErrors again. ClearPhoneNumber is set while the drop-down is open; it pauses
 * validation and makes the next selection empty the number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melvimex.Common.Utils;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Controls
{
    /// <summary>
    /// Interaction logic for PhoneValidation.xaml
    /// </summary>
    public partial class PhoneValidation : UserControl, INotifyDataErrorInfo
    {
        #region Members

        /// <summary>
        /// Letters and spaces typed into the country combo box since the last pause of more than
        /// 1750 ms. On each accepted key the whole list goes to
        /// PhoneRegionHelper.GetRegionFromTypedText.
        /// </summary>
        private readonly List<char> _typedText = new List<char>();
        /// <summary>
        /// Time of the latest KeyDown in the combo box. It starts at DateTime.MinValue, so the
        /// first key press always counts as coming after a pause and resets the typed text.
        /// </summary>
        private DateTime _newKeyEvent;
        /// <summary>
        /// Static, so one lock is shared by every PhoneValidation instance. ValidatePhoneNumber
        /// holds it across the validator call and the write-back of its result.
        /// </summary>
        private static readonly SimpleAsyncLock _syncLock = new SimpleAsyncLock();
        /// <summary>
        /// True from DropDownOpened until the next SelectionChanged or DropDownClosed. While it is
        /// set, PhoneNumberChanged and UsersRegionChanged skip validation and selection sync, and a
        /// selection change empties PhoneNumber.
        /// </summary>
        private bool ClearPhoneNumber { get; set; }

        public static readonly DependencyProperty CountryIsoCodeNameMapProperty = DependencyProperty.Register(
    nameof(CountryIsoCodeNameMap),
    typeof(List<CountryIsoCodeName>),
    typeof(PhoneValidation),
    new PropertyMetadata());

        public static readonly DependencyProperty DefaultToInvalidPhoneNumberProperty = DependencyProperty.Register(
            nameof(DefaultToInvalidPhoneNumber),
            typeof(bool),
            typeof(PhoneValidation),
            new PropertyMetadata(DefaultToInvalidChanged));

        public static readonly DependencyProperty ExamplePhoneNumberProperty = DependencyProperty.Register(
                    nameof(ExamplePhoneNumber),
                    typeof(string),
                    typeof(PhoneValidation),
                    new PropertyMetadata());

        /// <summary>
        /// Three states: null means not yet checked, and GetErrors then reports the checking
        /// message. True means the last check passed; false means it failed or
        /// DefaultToInvalidPhoneNumber was set to true.
        /// </summary>
        public static readonly DependencyProperty PhoneNumberIsValidProperty = DependencyProperty.Register(
                    nameof(PhoneNumberIsValid),
                    typeof(bool?),
                    typeof(PhoneValidation),
                    new PropertyMetadata());

        public static readonly DependencyProperty PhoneNumberProperty = DependencyProperty.Register(
                    nameof(PhoneNumber),
                    typeof(string),
                    typeof(PhoneValidation),
                    new PropertyMetadata(PhoneNumberChanged));

        public List<CountryIsoCodeName> CountryIsoCodeNameMap
        {
            get { return (List<CountryIsoCodeName>)GetValue(CountryIsoCodeNameMapProperty); }
            set { SetValue(CountryIsoCodeNameMapProperty, value); }
        }

        public bool DefaultToInvalidPhoneNumber
        {
            get { return (bool)GetValue(DefaultToInvalidPhoneNumberProperty); }
            set { SetValue(DefaultToInvalidPhoneNumberProperty, value); }
        }

        public string ExamplePhoneNumber
        {
            get { return (string)GetValue(ExamplePhoneNumberProperty); }
            set { SetValue(ExamplePhoneNumberProperty, value); }
        }

        /// <summary>
        /// Only an explicit false counts as an error here; a null PhoneNumberIsValid gives false
        /// even though GetErrors then returns the checking message.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                if (PhoneNumberIsValid.HasValue)
                {
                    return !PhoneNumberIsValid.Value;
                }

                return false;
            }
        }

        public string PhoneNumber
        {
            get { return (string)GetValue(PhoneNumberProperty); }
            set { SetValue(PhoneNumberProperty, value); }
        }

        public bool? PhoneNumberIsValid
        {
            get { return (bool?)GetValue(PhoneNumberIsValidProperty); }
            set { SetValue(PhoneNumberIsValidProperty, value); }
        }

        public IMelvimexPhoneValidation PhoneNumberValidator
        {
            get { return (IMelvimexPhoneValidation)GetValue(PhoneNumberValidatorProperty); }
            set { SetValue(PhoneNumberValidatorProperty, value); }
        }

        public static readonly DependencyProperty PhoneNumberValidatorProperty = DependencyProperty.Register(
            nameof(PhoneNumberValidator),
            typeof(IMelvimexPhoneValidation),
            typeof(PhoneValidation),
            new PropertyMetadata());

        public static readonly DependencyProperty UsersRegionProperty = DependencyProperty.Register(
                    nameof(UsersRegion),
                    typeof(string),
                    typeof(PhoneValidation),
                    new PropertyMetadata(UsersRegionChanged));

        public string UsersRegion
        {
            get { return (string)GetValue(UsersRegionProperty); }
            set { SetValue(UsersRegionProperty, value); }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        #endregion

        public PhoneValidation()
        {
            InitializeComponent();
        }

        #region Error handling

        /// <summary>
        /// Get the errors based on the property name. If property is PhoneNumber the error handling will be enabled for that specific item.
        /// </summary>
        /// <param name="propertyName">The property name of the control item where the error handling should be applied to.</param>
        /// <returns>List containing errors.</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            // The checks run in order, so an empty number wins over the validity state: an empty
            // PhoneNumber with PhoneNumberIsValid false yields the empty-phone message. Any other
            // property name, or a non-empty number that passed, yields null.
            if (propertyName == nameof(PhoneNumber) && string.IsNullOrEmpty(PhoneNumber))
            {
                return new List<string> { ResourceProvider.GetString("melvimexAccessRightEmptyPhone_Text") };
            }
            else if (propertyName == nameof(PhoneNumber) && PhoneNumberIsValid.HasValue && !PhoneNumberIsValid.Value)
            {
                return new List<string> { ResourceProvider.GetString("melvimexAccessRightInvalidPhone_Text") };
            }
            else if (propertyName == nameof(PhoneNumber) && !PhoneNumberIsValid.HasValue)
            {
                return new List<string> { ResourceProvider.GetString("melvimexAccessRightCheckingPhone_Text") };
            }

            return null;
        }

        private static void DefaultToInvalidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ValidationTextbox = d as PhoneValidation;
            // Only a change to true acts; setting the property back to false leaves
            // PhoneNumberIsValid as it was.
            if (ValidationTextbox != null && (bool)e.NewValue)
            {
                ValidationTextbox.PhoneNumberIsValid = false;
                ValidationTextbox.ErrorsChanged?.Invoke(ValidationTextbox, new DataErrorsChangedEventArgs(nameof(PhoneNumber)));
            }
        }

        private static void PhoneNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var phoneValidationBox = d as PhoneValidation;
            // Ignored while the control is disabled. Values arriving here are passed with the
            // address-book flag false, whereas the Loaded handler passes true.
            if (phoneValidationBox != null && phoneValidationBox?.IsEnabled == true)
            {
                phoneValidationBox.PhoneNumberChanged(e.NewValue as string, false);
            }
        }

        private static void UsersRegionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var phoneValidationBox = d as PhoneValidation;
            if (phoneValidationBox != null && phoneValidationBox?.IsEnabled == true)
            {
                phoneValidationBox.UsersRegionChanged(e.NewValue as string);
            }
        }

        #endregion

        # region Events 

        private void CountryToSelect_DropDownClosed(object sender, System.EventArgs e)
        {
            ClearPhoneNumber = false;
        }

        private void CountryToSelect_DropDownOpened(object sender, System.EventArgs e)
        {
            ClearPhoneNumber = true;
        }

        private void CountryToSelect_KeyDown(object sender, KeyEventArgs e)
        {
            // A gap of more than 1750 ms since the previous key starts a new search, clearing the
            // typed letters, the phone text box and ClearPhoneNumber. For example, N then L within
            // a second gives ['N','L'], while a two-second pause before G leaves just ['G'].
            DateTime lastKeyEvent = _newKeyEvent;
            _newKeyEvent = DateTime.Now;

            if (_newKeyEvent.Subtract(lastKeyEvent).TotalMilliseconds > 1750)
            {
                ClearPhoneNumber = false;
                _typedText.Clear();
                PhoneTextBox.Text = string.Empty;
            }

            // Only A to Z, Space and Backspace change the search. Backspace on an empty list is
            // ignored, so RemoveAt never gets index -1, and other keys leave the typed text and
            // region as they are.
            if ((e.Key >= Key.A && e.Key <= Key.Z) || e.Key == Key.Space || (e.Key == Key.Back && _typedText.Count > 0))
            {
                if (e.Key == Key.Back)
                {
                    _typedText.RemoveAt(_typedText.Count - 1);
                }
                else
                {
                    // The name of each key from Key.A to Key.Z is a single capital letter, so its
                    // first character is that letter.
                    _typedText.Add(e.Key == Key.Space ? ' ' : e.Key.ToString()[0]);
                }

                // The current region is passed along with the typed text and the country map.
                // Assigning the result runs UsersRegionChanged when it differs.
                UsersRegion = PhoneRegionHelper.GetRegionFromTypedText(_typedText, CountryIsoCodeNameMap, UsersRegion);
            }
        }

        private void CountryToSelect_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (sender is ComboBox cb)
            {
                // The region is taken from the selected item before the flag is reset. If the
                // drop-down was open, UsersRegionChanged therefore only refreshes the example
                // number. The number is then emptied, and PhoneNumberChanged ignores that because
                // it is empty.
                var isoCode = CountryToSelect.SelectedItem as CountryIsoCodeName;
                if (isoCode != null)
                {
                    UsersRegion = isoCode.IsoCode;
                }

                if (ClearPhoneNumber)
                {
                    PhoneNumber = string.Empty;
                }

                ClearPhoneNumber = false;
            }
        }

        private void mainControl_Loaded(object sender, RoutedEventArgs e)
        {
            // With a validator and an empty text box, the region starts from the validator's
            // default, falling back to NL when that is null, and only the example number is
            // refreshed. Otherwise, including when no validator is bound, the current PhoneNumber
            // is processed with the address-book flag set to true.
            if (PhoneNumberValidator != null && string.IsNullOrEmpty(PhoneTextBox.Text))
            {
                UsersRegion = PhoneNumberValidator.UsersDefaultRegion;
                if (UsersRegion == null)
                {
                    UsersRegion = "NL";
                }
                UpdateExamplePhoneNumber(UsersRegion);
            }
            else
            {
                PhoneNumberChanged(PhoneNumber, true);
            }

            // Whenever the phone number is already popluated lets determine the users intial region
            UpdateSelectedIndexByRegion();
        }

        private void PhoneNumberChanged(string newPhoneNumber, bool phoneLoadedFromAddressbook)
        {
            // Null or empty input, or input arriving while the drop-down is open, is skipped. The
            // region is set first so ValidatePhoneNumber checks against it, and the combo box is
            // moved to that region afterwards.
            if (newPhoneNumber != null && !string.IsNullOrEmpty(newPhoneNumber) && !ClearPhoneNumber)
            {
                SetUsersRegionBasedOnPhoneNumber(phoneLoadedFromAddressbook);
                ValidatePhoneNumber(newPhoneNumber);
                UpdateSelectedIndexByRegion();
            }
        }

        private void SetUsersRegionBasedOnPhoneNumber(bool phoneLoadedfromAddressBook)
        {
            if (CountryIsoCodeNameMap != null)
            {
                // When no region is set yet and a validator exists, the validator's default region
                // is passed to the helper; otherwise the current UsersRegion is passed. Nothing
                // changes when CountryIsoCodeNameMap is null.
                UsersRegion = string.IsNullOrEmpty(UsersRegion) && PhoneNumberValidator != null
                                                ? PhoneRegionHelper.GetRegionFromPhoneNumber(PhoneNumber, CountryIsoCodeNameMap, PhoneNumberValidator.UsersDefaultRegion, phoneLoadedfromAddressBook)
                                                : PhoneRegionHelper.GetRegionFromPhoneNumber(PhoneNumber, CountryIsoCodeNameMap, UsersRegion, phoneLoadedfromAddressBook);
            }
        }

        private void UpdateExamplePhoneNumber(string newRegion)
        {
            if (PhoneNumberValidator != null)
            {
                ExamplePhoneNumber = PhoneNumberValidator.GetExamplePhoneNumberForRegion(newRegion);
            }
        }

        private void UpdateSelectedIndexByRegion()
        {
            if (UsersRegion != null && CountryIsoCodeNameMap != null)
            {
                // Setting SelectedIndex raises SelectionChanged, which copies the selected item's
                // IsoCode back into UsersRegion.
                CountryToSelect.SelectedIndex = PhoneRegionHelper.GetIndexFromRegion(UsersRegion, CountryIsoCodeNameMap);
            }
        }

        private void UsersRegionChanged(string newRegion)
        { 
            // While the drop-down is open, only the example number follows the new region.
            // Otherwise a non-empty number is checked again against the new region, and the combo
            // box follows it.
            if (!ClearPhoneNumber)
            {
                if (PhoneNumber != null && !string.IsNullOrEmpty(PhoneNumber))
                {
                    ValidatePhoneNumber(PhoneNumber);
                }
                UpdateSelectedIndexByRegion();
            }
            UpdateExamplePhoneNumber(newRegion);
        }

        private async Task ValidatePhoneNumber(string phoneNumber)
        {
            if (PhoneNumberValidator != null && phoneNumber != null && !string.IsNullOrEmpty(phoneNumber))
            {
                // The validator receives the current UsersRegion. The call and the writes of its
                // result both happen while the lock is held.
                using (await _syncLock.LockAsync())
                {
                    var result = await PhoneNumberValidator.CheckValidPhoneNumberAsync(phoneNumber, UsersRegion);

                    if (result.IsValid)
                    {
                        // While the control is enabled, writing UsersRegion and PhoneNumber
                        // re-enters UsersRegionChanged and PhoneNumberChanged when the new values
                        // differ, such as a changed region or a reformatted number. Either path
                        // starts another check. ErrorsChanged for PhoneNumber makes bound views
                        // call GetErrors again.
                        UsersRegion = result.Region;
                        PhoneNumberIsValid = true;
                        PhoneNumber = result.FormattedPhoneNumber;
                        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(PhoneNumber)));
                    }
                    else
                    {
                        // On failure the number is left as typed; only the flag changes and the
                        // error notification is raised.
                        PhoneNumberIsValid = false;
                        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(PhoneNumber)));
                    }
                }
            }
        }

        #endregion
    }
}
