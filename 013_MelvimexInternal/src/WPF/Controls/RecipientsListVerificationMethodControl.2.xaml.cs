/*
 * Code-behind for a recipients list that can fill a phone field from the address book. A click on
 * an address-book button fetches phone numbers through AddinCallWrapper.WaitCall. It then walks
 * the visual tree from the button up to the enclosing "AccessRightDataGrid" grid and down to its
 * "PhoneTextBox", and writes the first number there. A flag guards the lookup so that a call
 * re-entered while a lookup is running gets no result. Exceptions from either the lookup or the
 * tree walk are logged at Info level and never surface to the user.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Common;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Internal.WPF.Utils;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Recipients;

namespace Melvimex.Internal.WPF.Controls
{
  public partial class RecipientsListVerificationMethodControl : UserControl
  {
    #region -- Public Fields             ---------------------------------------

    public static readonly DependencyProperty MessageProperty
      = DependencyProperty.Register("Message", typeof(IMelvimexMessageOutlookEmail), typeof(RecipientsListVerificationMethodControl), new PropertyMetadata());

    public static readonly DependencyProperty RecipientsProperty
      = DependencyProperty.Register("Recipients", typeof(ObservableCollection<MelvimexRecipientWrapper>), typeof(RecipientsListVerificationMethodControl), new PropertyMetadata());

    #endregion -- Public Fields --

    #region -- Private Fields            ---------------------------------------

    /// <summary>
    /// Resolved from MelvimexCore once, when the control is constructed.
    /// </summary>
    private readonly IRecipientStore _recipientStore = MelvimexCore.Get<IRecipientStore>();
    /// <summary>
    /// True only while a lookup is in progress; it is reset in the finally block, so it blocks
    /// re-entrant calls and not later clicks.
    /// </summary>
    private bool _recipientFromAddressBookDisplayed = false;

    #endregion -- Private Fields --

    #region -- Public Properties         ---------------------------------------

    public IMelvimexMessageOutlookEmail Message
    {
      get => (IMelvimexMessageOutlookEmail)GetValue(MessageProperty);
      set => SetValue(MessageProperty, value);
    }

    public ObservableCollection<MelvimexRecipientWrapper> Recipients
    {
      get => (ObservableCollection<MelvimexRecipientWrapper>)GetValue(RecipientsProperty);
      set => SetValue(RecipientsProperty, value);
    }

    #endregion -- Public Properties --

    #region -- Constructors              ---------------------------------------

    public RecipientsListVerificationMethodControl()
    {
      InitializeComponent();
    }

    #endregion -- Constructors --

    #region -- Private Evenhandlers      ---------------------------------------

    /// <summary>
    /// Numbers are fetched before the visibility check, so the lookup still runs even when the
    /// control is hidden; its result is then discarded. With several numbers returned, only the
    /// first is used.
    /// </summary>
    private void AddressBook_Button_Click(object sender, RoutedEventArgs e)
    {
      var phoneAddressBookButton = sender as Button;

      if (phoneAddressBookButton == null)
      {
        return;
      }

      var phones = GetPhoneNumbersFromAddressBook();

      try
      {
        if (IsVisible &&
            phones != null &&
            phones.Count() >= 1)
        {
          // The phone box is searched within the grid that contains the clicked button, so each
          // row's button fills its own row's field.
          var form = Utils.Utils.FindParent<Grid>(phoneAddressBookButton, "AccessRightDataGrid");
          var phoneTextBox = Utils.Utils.FindChild<TextBox>(form, "PhoneTextBox");

          if (phoneTextBox != null)
          {
            phoneTextBox.Text = phones.FirstOrDefault();
          }
        }
      }
      catch (Exception ex)
      {
        MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(ex, Common.Types.ELogLevel.Info, null);
      }
    }

    #endregion -- Private Evenhandlers --

    #region -- Private Methods           ---------------------------------------

    /// <summary>
    /// Returns null in three cases: on re-entry, on an exception, or when the store itself returns
    /// null. The finally block runs after the return value is taken, so the flag is cleared before
    /// the caller sees the result.
    /// </summary>
    private IEnumerable<string> GetPhoneNumbersFromAddressBook()
    {
      if (!_recipientFromAddressBookDisplayed)
      {
        try
        {
          _recipientFromAddressBookDisplayed = true;
          return AddinCallWrapper.WaitCall(() => (_recipientStore.GetPhoneNumbersFromAddressBook(true)));
        }
        catch (Exception ex)
        {
          MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(ex, Common.Types.ELogLevel.Info, null);
        }
        finally
        {
          _recipientFromAddressBookDisplayed = false;
        }
      }

      return null;
    }

    #endregion -- Private Methods --
  }
}
