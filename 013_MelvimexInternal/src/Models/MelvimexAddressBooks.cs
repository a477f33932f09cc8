/*
 * Downloads an account's personal and organisational contacts from the API in pages and merges
 * them into one deduplicated Contacts list for display. DownloadContactData is the single entry
 * point: under an async lock it skips work if the account is missing or the last download was
 * under an hour ago, otherwise it clears all state, fetches personal then organisational pages,
 * and maps both raw lists into ContactInformation. Both page loops feed UpdateCounters, which
 * shares its running totals under a lock and publishes DownloadProgress through a property-changed
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Communication;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Contacts.Organization;
using Melvimex.Communication.Api.Resources.Contacts.Personal;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF;
using Melvimex.Localization.Provider;
using Melvimex.Core.Config;
using Melvimex.Core.Message.Model;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models
{
  public class MelvimexAddressBooks : MelvimexBase, IMelvimexAddressBooks
  {
    private readonly object _currentAddressBooksCountLock = new object();
    /// <summary>
    /// Divisor for the address-book share of progress; the two fetch loops each add 1 on their
    /// first page, so this factor reaches at most 2/3.
    /// </summary>
    private const int TOTAL_ADDRESS_BOOKS_COUNT = 3;
    /// <summary>
    /// Guarded by _currentAddressBooksCountLock together with the two contact counters below.
    /// </summary>
    private double _currentAddressBooksCount;
    private long _currentContactsCount;

    private double _downloadProgress;

    private long _totalContactsCount;

    /* GET API DATA */
    private readonly SimpleAsyncLock _downloadLock = new SimpleAsyncLock();

    /// <summary>
    /// Raw API pages accumulate here and are emptied by ClearLists before each download.
    /// </summary>
    private readonly List<ContactResponse> _organisationalContacts = new List<ContactResponse>();

    private readonly List<ContactResponse> _personalContacts = new List<ContactResponse>();

    //Downloads are only performed when this time (1hr) has elapsed
    private DateTime _lastDownload = DateTime.MinValue;

    /// <summary>
    /// Replaced wholesale rather than mutated, so a reader holding the old sequence keeps a
    /// consistent snapshot.
    /// </summary>
    public IEnumerable<IContactInformation> Contacts { get; private set; } =
      Enumerable.Empty<IContactInformation>();
    
    /// <summary>
    /// Bind to the model; 3 steps (address books) are counted and added to progress.
    /// If for example there are no organisational contacts this property does not return 66%.
    /// </summary>
    public double DownloadProgress
    {
      get => _downloadProgress;
      set
      {
        _downloadProgress = value;
        OnPropertyChanged(EPropertyChanged.MelvimexAddressBooksDownloadProgress);
      }
    }

    private TimeSpan MINIMAL_TIMESPAN_BETWEEN_DOWNLOADS = new TimeSpan(1, 0, 0);

    public MelvimexAddressBooks(IMelvimexAccount account)
    {
      _account = account;
    }

    private readonly IMelvimexAccount _account;

    public async Task DownloadContactData()
    {
      // Serialises overlapping calls, so a second caller waits and then usually hits the one-hour
      // throttle instead of downloading twice.
      using (await _downloadLock.LockAsync())
      {
        if (_account == null)
          return;

        // MinValue marks "never downloaded", so the first call always runs.
        if (_lastDownload == DateTime.MinValue ||
          DateTime.Now - _lastDownload > MINIMAL_TIMESPAN_BETWEEN_DOWNLOADS)
        {
          // Stamped before fetching, so a failed or partial download still blocks retries for an
          // hour.
          _lastDownload = DateTime.Now;
          // Clearing first makes the Count == 0 guards in both fetch methods true, so each
          // download refetches both books.
          ClearLists();
          await GetAPIContactData();
          TransformAPIDataInoContactInformation();
        }
      }
    }

    private void AddContactsToList(IEnumerable<ContactResponse> contactsToAdd, string nameOfAddressBook, string color = null)
    {
      // Concatenates onto whatever Contacts already holds, so the personal book is added first and
      // organisational entries follow it; sorting applies within each book only. Distinct uses
      // ContactInformation's default equality.
      this.Contacts = this.Contacts.Concat(
        contactsToAdd
          //Transform API data into a basic info model
          .Select(c => new ContactInformation
            { 
              FullName = c.Profile?.FullName,
              PhoneNumber = c.Profile?.MaskedPhonenumber,
              EmailAddress = c.Email,
              ImageString = c.Profile?.Picture,
              OrganizationName = c.Profile?.OrganizationName,
              SharedAddressBookName = nameOfAddressBook,
              ColorEllipse = color != null ? (Color)ColorConverter.ConvertFromString(color) : Melvimex.Internal.WPF.Utils.Utils.GenerateColor(c.Email),
            })
          .Where(c => c.EmailAddress != null) // Null check needed for organisational contacts
          .OrderBy(c => c.FullName)
          .AsEnumerable()).Distinct().ToList();
    }

    /// <summary>
    /// Resets lists, Contacts and progress counters together so a new download starts progress from
    /// zero.
    /// </summary>
    private void ClearLists()
    {
      _personalContacts.Clear();
      _organisationalContacts.Clear();
      this.Contacts = Enumerable.Empty<IContactInformation>();
      lock (_currentAddressBooksCountLock)
      {
        _currentContactsCount = 0;
        _totalContactsCount = 0;
        _currentAddressBooksCount = 0;
      }
    }

    private async Task GetAPIContactData()
    {
      try
      {
        // Each fetch catches its own exceptions, so an organisational fetch still runs after a
        // personal failure; this catch covers anything thrown outside those blocks.
        await GetPersonalContacts();
        await GetOrganisationalContacts();
      }
      catch (Exception e)
      {
        _melvimexLogReporter.LogException(e, ELogLevel.Warning);
      }
    }

    private async Task GetOrganisationalContacts()
    {
      // Skips fetching when data is already held.
      if (_organisationalContacts.Count == 0)
      {
        Melvimex.Communication.Api.Resources.Contacts.Organization.GetResponse response;
        try
        {
          int offset = 0;
          int limit = 1000; //OrganisationalContacts
          bool finishedDownloading = false;
          bool firstRound = true;

          while (!finishedDownloading)
          {
            // Requests the page starting at offset; a non-OK response ends the loop but keeps
            // pages already added.
            response = await MelvimexCore.Get<IApiService>().Request(
              apiClient =>
                apiClient.Contacts.Organization.Get(offset, limit), _account);

            if (!response.HasOKContent())
              break;

            if (firstRound)
            {
              // Only the first page contributes the server's total (0 if absent) and one
              // address-book step.
              UpdateCounters(response.ContentOK.Items.Count, response.ContentOK.Pagination.Total.GetValueOrDefault(), 1);
              firstRound = false;
            }
            else
            {
              UpdateCounters(response.ContentOK.Items.Count);
            }

            // A short page ends paging; when the total is an exact multiple of 1000 one more
            // request returns an empty page and stops it.
            if (response.ContentOK.Items.Count < limit)
            {
              finishedDownloading = true;
            }
            else
            {
              offset += limit;
            }

            _organisationalContacts.AddRange(response.ContentOK.Items.ToList());
          }
        }
        catch (Exception e)
        {
          _melvimexLogReporter.LogException(e, ELogLevel.Warning);
        }
      }
    }
    
    private void GetOrganisationalContactsAsContactInfo()
    {
      if (_organisationalContacts.Count > 0)
      {
        // Organisational entries get the localised book name and an email-derived colour since no
        // colour is passed.
        AddContactsToList(_organisationalContacts, ResourceProvider.GetString("melvimexOrganizationalAddressBook"));
      }
    }

    private void GetPersonalContactAsContactInfo()
    {
      if (_personalContacts.Count > 0)
      {
        AddContactsToList(_personalContacts, ResourceProvider.GetString("melvimexPersonalAddressBook"));
      }
    }

    private async Task GetPersonalContacts()
    {
      if (_personalContacts.Count == 0)
      {
        Melvimex.Communication.Api.Resources.Contacts.Personal.GetResponse response;
        try
        {
          int offset = 0;
          int limit = 1000; //PersonalContacts
          bool finishedDownloading = false;
          bool firstRound = true;

          while (!finishedDownloading)
          {
            response = await MelvimexCore.Get<IApiService>().Request(
              apiClient =>
                apiClient.Contacts.Personal.Get(offset, limit), _account);

            if (!response.HasOKContent())
              break;

            if (firstRound)
            {
              // Example: a first page of 1000 with total 2500 gives contacts 1000/2500 = 0.4 and
              // books 1/3, so progress is about 0.133.
              UpdateCounters(response.ContentOK.Items.Count, response.ContentOK.Pagination.Total.GetValueOrDefault(), 1);
              firstRound = false;
            }
            else
            {
              UpdateCounters(response.ContentOK.Items.Count);
            }
            
            if (response.ContentOK.Items.Count < limit)
            {
              finishedDownloading = true;
            }
            else
            {
              offset += limit;
            }

            _personalContacts.AddRange(response.ContentOK.Items.ToList());
          }
        }
        catch (Exception e)
        {
          _melvimexLogReporter.LogException(e, ELogLevel.Warning);
        }
      }
    }

    private void TransformAPIDataInoContactInformation()
    {
      GetPersonalContactAsContactInfo();
      GetOrganisationalContactsAsContactInfo();
      // A second Distinct over the combined list, then materialised.
      this.Contacts = this.Contacts.Distinct().ToList();
    }

    private void UpdateCounters(int contactsCurrentCount, long contactsTotalCount = 0, double addressBooksAddition = 0)
    {
      lock (_currentAddressBooksCountLock)
      {
        //Update progress counters and properties
        _currentContactsCount += contactsCurrentCount;
        _totalContactsCount += contactsTotalCount;
        _currentAddressBooksCount += addressBooksAddition;

        // With no reported total, the contact ratio is 0 and progress shows 0.
        var contactsProgress = _totalContactsCount != 0 ?
          (double) _currentContactsCount / _totalContactsCount :
          0;
        var addressBooksProgress = _currentAddressBooksCount / TOTAL_ADDRESS_BOOKS_COUNT;
        // Contacts are counted across both books, so after both loops finish with every item
        // received, progress is 1 × 2/3.
        this.DownloadProgress = contactsProgress * addressBooksProgress;
      }
    }
  }
}
