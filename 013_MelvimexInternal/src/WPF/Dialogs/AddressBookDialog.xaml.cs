/*
 * Lets the user pick contacts from the account's address books and, on confirm, brings the
 * message's recipients in line with those picks. The constructor subscribes to download progress
 * and starts the contact download. When it completes, SetVariablesAfterContactsAreDownloaded
 * builds the contact wrappers, fills the book filter, clears checks for addresses that aren't
 * recipients and snapshots the checked set. Check, click and remove handlers all go through
 * ContactCheckedChanged, which keeps ImagesToDisplay (the selected set) and the confirm button in
 * step, while the search text and book selection refilter ContactsToDisplay from _allContacts.
 * Closing either clears the checks or adds and removes recipients, then unsubscribes from the
 * progress event.
 */
using MaterialDesignThemes.Wpf;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using Melvimex.Mail;
using Melvimex.Recipients;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Melvimex.Internal.WPF.Dialogs
{
    public partial class AddressBookDialog : MelvimexDialogBase
    {
        private readonly IMelvimexAccount _account;
        private readonly IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// Addresses unchecked after being in the selected set; checking the address again takes it
        /// back out of this list.
        /// </summary>
        private readonly List<string> _emailsRemoved = new List<string>();
        /// <summary>
        /// Null until SetVariablesAfterContactsAreDownloaded runs; Closing skips every recipient
        /// change while it is still null.
        /// </summary>
        private List<MelvimexContactInformationWrapper> _allContacts;
        /// <summary>
        /// Stays true unless Confirm is clicked, so closing the dialog any other way discards the
        /// checks.
        /// </summary>
        private bool _cancel = true;
        /// <summary>
        /// Checked contacts as they stood right after loading; HasChangeOccuredSinceLoad compares
        /// the current selection against this.
        /// </summary>
        private List<MelvimexContactInformationWrapper> _imagesDisplayedAtStart = new List<MelvimexContactInformationWrapper>();
        private readonly string _inputSearchBoxText = string.Empty;

        public NotifyWrapper<List<string>> AddressBooks { get; }

        public NotifyWrapper<bool> AllDataLoaded { get; }

        public NotifyWrapper<List<MelvimexContactInformationWrapper>> ContactsToDisplay { get; }

        public NotifyWrapper<int> DownloadProgress { get; }

        public NotifyWrapper<ObservableCollection<MelvimexContactInformationWrapper>> ImagesToDisplay { get; }

        public NotifyWrapper<bool> MaxParticipantsSelected { get; }

        public AddressBookDialog(IMelvimexAccount account, IMelvimexMessageOutlookEmail message, string searchboxText)
        {
            try
            {
                // The wrappers are created before InitializeComponent, so bindings set up there
                // find non-null wrappers, each tied to this dialog's Dispatcher.
                DownloadProgress = new NotifyWrapper<int>(Dispatcher);
                AllDataLoaded = new NotifyWrapper<bool>(Dispatcher);
                ContactsToDisplay = new NotifyWrapper<List<MelvimexContactInformationWrapper>>(Dispatcher);
                AddressBooks = new NotifyWrapper<List<string>>(Dispatcher);
                ImagesToDisplay = new NotifyWrapper<ObservableCollection<MelvimexContactInformationWrapper>>(Dispatcher);
                MaxParticipantsSelected = new NotifyWrapper<bool>(Dispatcher);
                AllDataLoaded.Value = false;

                _account = account;
                _message = message;
                _inputSearchBoxText = searchboxText;

                // Feeds DownloadProgress while the download runs; the handler is detached again in
                // MelvimexDialogBase_Closing.
                _account.AddressBooks.PropertyChanged += ContactUpdate;

                InitializeComponent();

                // The returned task is not awaited, so the constructor returns while contacts are
                // still downloading and the rest of the setup happens when the download ends.
                GetContactDataFromAPI();
            }
            catch (System.Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Error, _account);
            }
        }

        private void AddContactsToRecipientList()
        {
            // Each checked contact is added as a To recipient, passing the message's own
            // SendWithMelvimex value.
            _allContacts.Where(c => c.IsChecked).ToList().ForEach(c =>
            {
                _message.Recipients.AddRecipient(new EmailAddress(c.AddressInformation.EmailAddress), _message.SendWithMelvimex, false, RecipientType.To);
            });
        }

        private void ContactUpdate(object sender, PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.MelvimexAddressBooksDownloadProgress)
            {
                // Scaled by 100 and truncated by the cast, so a progress of 0.427 shows as 42.
                DownloadProgress.Value = (int)(_account.AddressBooks.DownloadProgress * 100);
            }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox check && check.DataContext is MelvimexContactInformationWrapper contact)
            {
                contact.IsChecked = check.IsChecked.Value;
                ContactCheckedChanged(contact);
            }
        }
        private void Confirm_Click(object sender, EventArgs e)
        {
            // Set before Close so the Closing handler applies the selection instead of discarding
            // it.
            _cancel = false;
            Close();
        }

        private void ContactCheckedChanged(MelvimexContactInformationWrapper contact)
        {
            if (contact.IsChecked)
            {
                if (ImagesToDisplay == null)
                {
                    ImagesToDisplay.Value = new ObservableCollection<MelvimexContactInformationWrapper>();
                }
                // Matching by address rather than by wrapper keeps at most one entry per address,
                // even when several wrappers carry that address.
                if (!ImagesToDisplay.Value.Any(x => x.AddressInformation.EmailAddress == contact.AddressInformation.EmailAddress))
                {
                    ImagesToDisplay.Value.Add(contact);

                    if (_emailsRemoved.Contains(contact.AddressInformation.EmailAddress))
                    {
                        _emailsRemoved.Remove(contact.AddressInformation.EmailAddress);
                    }
                }
            }
            else
            {
                // Unchecking removes only a wrapper that Contains finds in the set.
                if (ImagesToDisplay.Value.Contains(contact))
                {
                    _emailsRemoved.Add(contact.AddressInformation.EmailAddress);
                    ImagesToDisplay.Value.Remove(contact);
                }
            }

            MaxParticipantsSelected.Value = false;
            // Toggling clears the max-participants flag, and the confirm button is enabled only
            // while the selection differs from the load-time snapshot, so checking a contact and
            // unchecking it again disables the button again.
            PrimaryButtonIsEnabled = HasChangeOccuredSinceLoad();
        }

        private void ContactHasBeenClicked(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element && element.DataContext is MelvimexContactInformationWrapper contact)
            {
                // A click anywhere on the contact toggles its check and then runs the same update
                // as the checkbox.
                contact.IsChecked = !contact.IsChecked;
                ContactCheckedChanged(contact);
            }
        }

        private void ContactRemove(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid element && element.DataContext is MelvimexContactInformationWrapper contact)
            {
                contact.IsChecked = false;
                ContactCheckedChanged(contact);
            }
        }

        private async Task GetContactDataFromAPI()
        {
            try
            {
                // A failed download is logged and loading still goes on with whatever contacts the
                // account already holds.
                await _account?.AddressBooks?.DownloadContactData();
            }
            catch (System.Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Error, _account);
            }

            // Set before the setup below, so when the restored search text fires
            // SearchBox_TextChanged, that handler is gated only by the combobox selection.
            AllDataLoaded.Value = true;

            // The setup runs synchronously on mainDialog's dispatcher because it sets controls
            // such as SearchBox and SelectingCombobox.
            mainDialog.Dispatcher.Invoke(() =>
            {
                SetVariablesAfterContactsAreDownloaded();
            });
        }

        private List<MelvimexContactInformationWrapper> GetContactsFromAddressBooks()
        {
            // A fresh wrapper is built for every contact each time the dialog loads.
            return _account.AddressBooks.Contacts.ToList().ConvertAll(m => new MelvimexContactInformationWrapper(_account, Dispatcher, m));
        }

        private bool HasChangeOccuredSinceLoad()
        {
            // A different count means a change. With equal counts both directions are checked
            // using Equals: if the start was {A, B} and the selection is now {A, C}, C is missing
            // from the snapshot and the result is true.
            if (ImagesToDisplay.Value.Count != _imagesDisplayedAtStart.Count)
            {
                return true;
            }
            foreach (MelvimexContactInformationWrapper image in ImagesToDisplay.Value)
            {
                if (!_imagesDisplayedAtStart.Any(i => i.Equals(image)))
                {
                    return true;
                }
            }
            foreach (MelvimexContactInformationWrapper image in _imagesDisplayedAtStart)
            {
                if (!ImagesToDisplay.Value.Any(i => i.Equals(image)))
                {
                    return true;
                }
            }

            return false;
        }

        private void RemoveUncheckedParticipantsFromRecipientList()
        {
            // Picks the recipients whose canonical address matches at least one unchecked contact.
            List<Melvimex.Internal.Models.Interfaces.IMelvimexRecipient> recipientsThatExist = _message.Recipients.Recipients.Where(r => _allContacts.Any(c => !c.IsChecked && r.Contact.EmailAddress.Canonical == c.AddressInformation.EmailAddress)).ToList();

            foreach (Melvimex.Internal.Models.Interfaces.IMelvimexRecipient recipient in recipientsThatExist)
            {
                // A recipient stays if any other wrapper with the same address is checked: when an
                // address is in books X and Y and only X's wrapper is checked, nothing is removed.
                bool hasToRemove = !_allContacts.Any(c => c.IsChecked && recipient.Contact.EmailAddress.Canonical == c.AddressInformation.EmailAddress);
                if (hasToRemove)
                {
                    // Each removal is handed to CallWrapper.WrapCall as an async delegate.
                    CallWrapper.WrapCall(
                        async () =>
                        {
                            await _message.Recipients.RemoveRecipientAsync(recipient.Contact.EmailAddress);
                        });
                }
            }
        }

        private void SearchBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (textBox.Visibility == Visibility.Visible)
                {
                    // Moves keyboard focus into the search box as soon as it becomes visible.
                    textBox.Focus();
                }
            }
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filtering reads _allContacts and the selected book, so it is skipped until loading
            // is done and a book is selected.
            if (AllDataLoaded.Value && SelectingCombobox.SelectedItem != null)
            {
                ContactsToDisplay.Value = SetCorrectContactsToDisplay();
                SetChecksCorrectlyOnDisplayChange();
            }
        }

        private void SelectingCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox && comboBox.SelectedItem != null)
            {
                ContactsToDisplay.Value = SetCorrectContactsToDisplay();
                SetChecksCorrectlyOnDisplayChange();
            }
        }

        private void SetAddressBookValues()
        {
            // Distinct book names sorted alphabetically, with the localized all entry then placed
            // at index 0 ahead of them.
            AddressBooks.Value = _allContacts.Select(c => c.AddressInformation.SharedAddressBookName).Distinct().Select(q => q).OrderBy(q => q).ToList();
            AddressBooks.Value.Insert(0, ResourceProvider.GetString("melvimexComboboxAll"));
        }

        private void SetChecksCorrectlyOnDisplayChange()
        {
            foreach (MelvimexContactInformationWrapper contact in ContactsToDisplay.Value)
            {
                // This only sets checks and never clears them, so a displayed wrapper sharing an
                // address with a selected one shows as checked.
                if (ImagesToDisplay.Value != null && ImagesToDisplay.Value.Any(x => x.AddressInformation.EmailAddress == contact.AddressInformation.EmailAddress))
                {
                    contact.IsChecked = true;
                }
            }
        }

        private void SetComboboxIndex()
        {
            // Selecting index 0 raises SelectionChanged if the index actually changes, and that
            // handler refilters the list.
            SelectingCombobox.SelectedIndex = 0;
        }

        private List<MelvimexContactInformationWrapper> SetCorrectContactsToDisplay()
        {
            // Matching ignores case because both the search text and the compared fields are
            // lowercased.
            var typedText = SearchBox.Text.ToLower();
            var comboBoxSelectedItem = SelectingCombobox.SelectedItem.ToString();
            // The all entry is recognised by comparing with the same localized string that
            // SetAddressBookValues inserts.
            var selectAll = comboBoxSelectedItem == ResourceProvider.GetString("melvimexComboboxAll");

            var contacts = _allContacts.
                Where(contact => selectAll || contact.AddressInformation.SharedAddressBookName == comboBoxSelectedItem)
                .Where(contact =>
                {
                    // An empty search keeps every contact in the chosen book; otherwise a
                    // substring of the full name or of the address matches, so typing an matches
                    // any name or address containing it.
                    if (!string.IsNullOrEmpty(typedText))
                    {
                        return (contact?.AddressInformation?.FullName?.ToLower().Contains(typedText) ?? false)
                            || (contact?.AddressInformation?.EmailAddress?.ToLower().Contains(typedText) ?? false);
                    }
                    return true;
                })
                .GroupBy(c => c.AddressInformation.EmailAddress)
                .Select(c => c.First())
                .OrderBy(c => c.AddressInformation.NameAndEmail).ToList();

            return contacts;
        }

        private void SetImagesToDisplayValue()
        {
            // Runs after UncheckNotSelectedParticipants, so both the set and the snapshot hold
            // only contacts that are already recipients.
            ImagesToDisplay.Value = new ObservableCollection<MelvimexContactInformationWrapper>(_allContacts.Where(c => c.IsChecked));
            _imagesDisplayedAtStart = ImagesToDisplay.Value.ToList();
        }

        private void SetSearchBoxTextAndIndex()
        {
            SearchBox.Text = _inputSearchBoxText;
            // Puts the caret after the restored text so typing continues at the end.
            SearchBox.CaretIndex = _inputSearchBoxText.Length;
        }

        private void SetVariablesAfterContactsAreDownloaded()
        {
            // The wrappers must exist before the book list, the unchecking and the snapshot read
            // them, and the unchecking must come before the snapshot is taken.
            _allContacts = GetContactsFromAddressBooks();
            SetAddressBookValues();
            UncheckNotSelectedParticipants();
            SetImagesToDisplayValue();
            SetSearchBoxTextAndIndex();
            SetComboboxIndex();

            // Computed here as well, because setting SelectedIndex to the value it already has
            // raises no SelectionChanged.
            ContactsToDisplay.Value = SetCorrectContactsToDisplay();
        }

        private void UncheckContacts()
        {
            // On cancel, every checked wrapper is reset to unchecked.
            _allContacts.Where(c => c.IsChecked).ToList().ForEach(c =>
            {
                c.IsChecked = false;
            });
        }

        private void UncheckNotSelectedParticipants()
        {
            // Clears a wrapper that is checked but whose address matches no recipient's canonical
            // address.
            _allContacts.Where(c => !_message.Recipients.Recipients.Any(r => c.AddressInformation.EmailAddress == r.Contact.EmailAddress.Canonical) && c.IsChecked).ToList().ForEach(c =>
            {
                c.IsChecked = false;
            });
        }

        private void MelvimexDialogBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // A null list means the download never finished, so neither the recipients nor the
                // checks are touched.
                if (_allContacts != null)
                {
                    if (_cancel)
                    {
                        UncheckContacts();
                    }
                    else
                    {
                        // Adding runs first, and the removal that follows skips any address that
                        // is still checked on another wrapper.
                        AddContactsToRecipientList();
                        RemoveUncheckedParticipantsFromRecipientList();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Error, _account);
            }
            finally
            {
                // Runs even after an error, so the account's event no longer references this
                // dialog.
                _account.AddressBooks.PropertyChanged -= ContactUpdate;
            }
        }
    }
}
