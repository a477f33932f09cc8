/*
 * Read-only profile fields for a person and their organisation, filled by LoadProfile. LoadProfile
 * returns the profile as a Task, and its forceReload flag defaults to false.
 */
using System.Threading.Tasks;

using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexProfile : IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
  {
    string FullName { get; }
    string Language { get; }
    string NickName { get; }
    string OrganizationName { get; }
    string OrganizationPictureURL { get; }
    string PhoneNumber { get; }
    string PictureURL { get; }

    Task<IMelvimexProfile> LoadProfile(bool forceReload = false);
  }
}
