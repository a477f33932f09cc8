/*
 * Shows an address-book picker, takes the single chosen entry and returns its phone numbers.
 * GetFromAddressBook opens a session and a select-names dialog, and then the selection, through
 * nested _com.Managed calls. The public method hands the chosen recipient to the phone number
 * provider. A cancelled dialog and a failure both reach the caller as null, while a picked entry
 * without usable numbers gives an empty list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Redemption;
using Melvimex.Office.Interop.Redemption;
using Melvimex.Recipients;

namespace Melvimex.Office.Interop.Recipients
{
    internal class RecipientStore : IRecipientStore
    {
        private readonly IPhoneNumberProvider _phoneNumberProvider;
        private readonly IRedemptionStore _redemptionStore;
        private readonly ILogger<RecipientStore> _logger;
        private readonly IComObjectManager _com;

        public RecipientStore(IPhoneNumberProvider phoneNumberProvider
            , IRedemptionStore redemptionStore
            , ILogger<RecipientStore> logger
            , IComObjectManager comObjectManager)
        {
            _phoneNumberProvider = phoneNumberProvider;
            _redemptionStore = redemptionStore;
            _logger = logger;
            _com = comObjectManager;
        }

        public IEnumerable<string> GetPhoneNumbersFromAddressBook(bool mobileRequired = true)
        {
            try
            {
                // The first function yields the recipient and the second maps it to numbers; a
                // null recipient means nothing was chosen.
                return _com.Managed(
                    () => GetFromAddressBook(),
                    recipient =>
                    {
                        if (recipient == null)
                        {
                            return null;
                        }

                        return _phoneNumberProvider.GetPhoneNumbers(recipient, mobileRequired);
                    });
            }
            catch (Exception ex)
            {
                // Exceptions from the dialog or the provider are logged and turned into null.
                _logger.LogError(ex);
                return null;
            }
        }

        private RDORecipient GetFromAddressBook()
        {
            return _com.Managed(() => _redemptionStore.CreateSession(),
                session => session.GetSelectNamesDialog(),
                dialog =>
                {
                    // Only one entry can be picked, so only the first recipient is read below.
                    dialog.NumberOfRecipientSelectors = 0;
                    dialog.AllowMultipleSelection = false;
                    // A false result from Display ends with null and no recipient.
                    if (!dialog.Display(Type.Missing))
                    {
                        return null;
                    }

                    return _com.Managed(() => dialog.Recipients,
                        recipients =>
                        {
                            if (recipients.Count > 0)
                            {
                                // Index 1 is the first entry, as this collection starts at one.
                                return dialog.Recipients[1];
                            }

                            return null;
                        });
                });
        }
    }
}
