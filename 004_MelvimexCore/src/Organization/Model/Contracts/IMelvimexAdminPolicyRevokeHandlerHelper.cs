/*
 * Property-change-aware helper whose single method updates its property changed event
 * subscriptions.
 */
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Core.Organization.Model.Contracts
{
    public interface IMelvimexAdminPolicyRevokeHandlerHelper : IMelvimexBase, IWeakEventHandlerSource<PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
    {
        void UpdatePropertyChangedEvents();
    }
}
