/*
 * Runs sending for one IMelvimexMessageOutlookEmail. It has a Running flag, a settable ESendState
 * and Cancel. Its async checks each take an ISender and return a bool.
 */
using System.Threading.Tasks;

using Melvimex.Common.Interfaces;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexSender : IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
  {
    IMelvimexMessageOutlookEmail Message { get; }
    bool Running { get; }
    ESendState SendState { get; set; }

    void Cancel();
    Task<bool> CheckIfAllowedToSendWithoutMelvimexAsync(ISender sender);
    Task<bool> TrySendWithMelvimexAsync(ISender sender);

    Task<bool> TryValidateForMailSubmission(ISender sender);
  }
}
