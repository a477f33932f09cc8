/*
 * Plain settable data holder for IConnectedService, carrying a service's id, name and type, with
 * no logic.
 */
using Melvimex.Core.Organization.Model.Contracts;

namespace Melvimex.Internal.Models
{
    public class ConnectedService : IConnectedService
    {
        public string ServiceId { get; set; }
        public string ServiceName { get; set; }
        public string Type { get; set; }
    }
}
