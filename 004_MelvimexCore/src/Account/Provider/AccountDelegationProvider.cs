/*
 * Fetches the delegations visible to an account and filters out the entry that stands for the
 * account itself. A non-OK response, or an InvalidOperationException from the request, becomes
 * AccountDelegationsRetrievalException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Accounts;
using Melvimex.Communication;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Account.Exception;
using Melvimex.Core.Http.Service.Contracts;

namespace Melvimex.Core.Account.Provider
{
    public class AccountDelegationProvider
    {
        private readonly IApiService _apiService;

        public AccountDelegationProvider(IApiService apiService)
        {
            _apiService = apiService;
        }
        public async System.Threading.Tasks.Task<IEnumerable<DelegationProfileResponse>> ForAccount(IAccount account)
        {
            try
            {
                var response = await _apiService.Request(apiClient =>
                    apiClient.Delegations.Get(), account);

                // Without an account id the self entry is matched by email, otherwise by uuid,
                // both ignoring case. Example: with a blank account id, a delegation whose email
                // equals the canonical address is dropped. Where is deferred, so the filter runs
                // only when the caller enumerates.
                return response.HasOKContent()
                    ? (string.IsNullOrWhiteSpace(account.AccountId)
                        ? response.ContentOK.Items.Where(d =>
                            !string.Equals(d.Email, account.EmailAddress.Canonical, StringComparison.OrdinalIgnoreCase))
                        : response.ContentOK.Items.Where(d =>
                            !string.Equals(d.Uuid, account.AccountId, StringComparison.OrdinalIgnoreCase)))
                    : throw new AccountDelegationsRetrievalException();
            }
            catch (InvalidOperationException)
            {
                throw new AccountDelegationsRetrievalException();
            }
        }
    }
}
