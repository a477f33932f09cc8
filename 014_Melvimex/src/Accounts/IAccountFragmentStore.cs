/*
 * Holds account fragments, exposing them as a sequence and accepting new ones through Add.
 */
using System.Collections.Generic;

namespace Melvimex.Accounts
{
    public interface IAccountFragmentStore
    {
        IEnumerable<IAccountFragment> AccountFragments { get; }

        void Add(IAccountFragment accountFragment);
    }
}
