/*
 * A connected service described by three settable strings: id, name and type.
 */
using System;

namespace Melvimex.Core.Organization.Model.Contracts
{
    public interface IConnectedService
    {
        string ServiceId { get; set; }
        string ServiceName { get; set; }
        string Type { get; set; }

    }
}
