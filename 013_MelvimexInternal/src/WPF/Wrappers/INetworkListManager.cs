/*
 * Late-bound COM interface for the given IID, exposing only GetConnectivity as ConnectivityStates
 * flags.
 */
using System.Runtime.InteropServices;

namespace Melvimex.Internal.WPF.Wrappers
{
  [ComImport]
  [Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  internal interface INetworkListManager
  {
    ConnectivityStates GetConnectivity();
  }
}
