/*
 * Checks phone numbers for a region asynchronously and exposes country codes, the user's default
 * region and example numbers. LoadPhoneValidationDataAsync loads the data and reports success as a
 * bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexPhoneValidation : IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
  {
    IEnumerable<CountryIsoCodeName> CountryIsoCodeNameMap { get; }
    string UsersDefaultRegion { get; }

    Task<PhoneValidationResult> CheckValidPhoneNumberAsync(string phoneNumber, string usersRegion);

    string GetExamplePhoneNumberForRegion(string region);

    Task<bool> LoadPhoneValidationDataAsync();
  }
}
