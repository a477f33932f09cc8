namespace Melvimex.Common.Model
{
    #region References
    using System;
    #endregion

    /// <summary>
    /// A pending event call: the handler with the sender and arguments to invoke it with.
    /// </summary>
    public class EventClaim<T> where T : EventArgs
    {
        public EventClaim(EventHandler<T> eventHandler, object sender, T eventArgs)
        {
            EventHandler = eventHandler;
            Sender = sender;
            EventArgs = eventArgs;
        }

        public EventHandler<T> EventHandler { get; }

        public object Sender { get; }

        public T EventArgs { get; }
    }
}
