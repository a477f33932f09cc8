/*
 * Takes the handler, sender and arguments of an event call, as EventClaim holds them.
 */
namespace Melvimex.Common.Throttler.Contracts
{
    #region References
    using System;
    #endregion

    public interface IEventThrottler<T> where T : EventArgs
    {
        void Invoke(EventHandler<T> eventHandler, object sender, T eventArgs);
    }
}
