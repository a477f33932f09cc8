/*
 * Holds one observable connectivity flag that starts as true and raises a property-change
 * notification on every assignment, even when the value is unchanged.
 */
using Melvimex.Presentation.ViewModel;

namespace Melvimex.Internal.Network.Model;

public class NetworkState : NotifyingModel
{
    public bool IsConnected
    {
        get => _isConnected;
        set
        {
            _isConnected = value;
            this.OnPropertyChanged(nameof(IsConnected));
        }
    }
    bool _isConnected = true;
}
