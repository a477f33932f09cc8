/*
 * Bit flags for connectivity. Disconnected is 0, so HasFlag(Disconnected) is always true; test for
 * it with equality instead.
 */
using System;

namespace Melvimex.Internal.WPF.Wrappers
{
  [Flags]
  internal enum ConnectivityStates
  {
    Disconnected = 0x0000,
    IPv4NoTraffic = 0x0001,
    IPv6NoTraffic = 0x0002,
    IPv4Subnet = 0x0010,
    IPv4LocalNetwork = 0x0020,
    IPv4Internet = 0x0040,
    IPv6Subnet = 0x0100,
    IPv6LocalNetwork = 0x0200,
    IPv6Internet = 0x0400,
  }
}
