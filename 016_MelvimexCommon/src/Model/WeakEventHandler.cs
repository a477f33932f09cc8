namespace Melvimex.Common.Model
{
    #region References
    using System;
    using Contracts;
    #endregion

    /// <summary>
    /// Lets callers write <c>source.Weak += handler</c>: the handler is added to (or removed from) the
    /// source's weak event manager instead of its strong event.
    /// </summary>
    public class WeakEventHandler<T> where T : EventArgs
    {
        private readonly IWeakEventHandlerSource<T> _source;

        public WeakEventHandler(IWeakEventHandlerSource<T> source)
        {
            _source = source;
        }

        public static WeakEventHandler<T> operator +(WeakEventHandler<T> weakEventHandler, EventHandler<T> handler)
        {
            weakEventHandler._source.AddHandler(handler);
            return weakEventHandler;
        }

        public static WeakEventHandler<T> operator -(WeakEventHandler<T> weakEventHandler, EventHandler<T> handler)
        {
            weakEventHandler._source.RemoveHandler(handler);
            return weakEventHandler;
        }
    }
}
