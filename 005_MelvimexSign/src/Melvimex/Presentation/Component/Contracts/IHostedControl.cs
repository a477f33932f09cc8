namespace Melvimex.Presentation.Component.Contracts
{
    /// <summary>
    /// A control shown inside a host that hands it its context (for example the message it shows).
    /// </summary>
    public interface IHostedControl
    {
        object HostedContext { get; set; }
    }
}
