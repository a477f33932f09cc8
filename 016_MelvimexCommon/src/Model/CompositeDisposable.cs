/*
 * Gathers disposables under a lock, then on Dispose empties the list and disposes a copy of it
 * outside the lock.
 */
namespace Melvimex.Common.Model
{
    #region References
    using System;
    using System.Collections.Generic;
    #endregion

    /// <summary>
    /// Cleanup context: disposes everything added to it, last added first.
    /// </summary>
    public class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        public void Add(IDisposable disposable)
        {
            lock (_disposables)
            {
                _disposables.Add(disposable);
            }
        }

        public void Dispose()
        {
            List<IDisposable> disposables;
            lock (_disposables)
            {
                // Copying and clearing inside the lock means a second Dispose finds nothing, and
                // an Add made during disposal does not change the list being walked.
                disposables = new List<IDisposable>(_disposables);
                _disposables.Clear();
            }

            for (int i = disposables.Count - 1; i >= 0; i--)
            {
                disposables[i].Dispose();
            }
        }
    }
}
