/*
 * Runs a callback on Data when disposed, then resets Data to its default.
 */
using System;

namespace Melvimex
{
    public class DisposableAction<T>: IDisposable
    {
        public T Data { get; private set; }
        private volatile Action<T> _onDispose;

        public DisposableAction(T data, Action<T> onDispose)
        {
            Data = data;
            _onDispose = onDispose;
        }

        void IDisposable.Dispose()
        {
            // The field is cleared before the callback runs, so later Dispose calls return early.
            // If the callback throws, Data keeps its value.
            var onDispose = _onDispose;
            _onDispose = null;

            if (onDispose == null)
                return;
            onDispose(Data);
            Data = default(T);
        }
    }
}
