/*
 * Address book data with property change notification: the contacts, a settable download progress
 * value, and an asynchronous method that downloads the contact data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Core.Message.Model.Contracts
{
    public interface IMelvimexAddressBooks : IMelvimexBase, IWeakEventHandlerSource<PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
    {
        IEnumerable<IContactInformation> Contacts { get; }
        double DownloadProgress { get; set; }
        Task DownloadContactData();
    }
}
