/*
 * Exposes the admin policy expiration as a Task of AdminPolicyStructure, alongside property change
 * notification. Reading the property yields a task to await, not the value itself.
 */
using System.Threading.Tasks;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Core.Organization.Model.Contracts
{
    public interface IMelvimexAdminPolicyRevokeDelete : IMelvimexBase, IWeakEventHandlerSource<PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
    {
        Task<AdminPolicyStructure> AdminPolicyExpiration { get; }
    }
}
