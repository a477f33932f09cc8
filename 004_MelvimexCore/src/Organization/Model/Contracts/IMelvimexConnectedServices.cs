/*
 * Exposes the connected services as a List, alongside property change notification; a List lets
 * callers add or remove entries in place.
 */
using System.Collections.Generic;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Core.Organization.Model.Contracts
{
    public interface IMelvimexConnectedServices : IMelvimexBase, IWeakEventHandlerSource<PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
    {
        List<IConnectedService> Services { get; }
    }
}
