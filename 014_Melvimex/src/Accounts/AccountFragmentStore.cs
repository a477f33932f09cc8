/*
 * Thin wrapper over the fragment collection held in the shared application state: reads return
 * that live collection and Add appends to it, with no copying, duplicate check or locking.
 */
namespace Melvimex.Accounts
{
    using System.Collections.Generic;

    public class AccountFragmentStore : IAccountFragmentStore
    {
        private readonly IApplicationState _applicationState;

        public AccountFragmentStore(IApplicationState applicationState)
        {
            _applicationState = applicationState;
        }

        public IEnumerable<IAccountFragment> AccountFragments => _applicationState.Value.AccountFragments;

        public void Add(IAccountFragment accountFragment)
        {
            _applicationState.Value.AccountFragments.Add(accountFragment);
        }
    }
}
