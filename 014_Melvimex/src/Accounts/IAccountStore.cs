/*
 * A mutable account collection that raises CollectionChanged and exposes a Lock object for callers
 * that synchronize on it. Remove returns a bool to report its outcome.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Melvimex.Accounts
{
    public interface IAccountStore
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;

        IEnumerable<IAccount> Accounts { get; }

        object Lock { get; }

        void Add(IAccount account);

        bool Remove(IAccount account);

        void Clear();
    }
}
