/*
 * Fetches an account's alias addresses from the profile API and returns them as a set, leaving out
 * the account's own canonical address. A failed response, a missing item list, or an
 * InvalidOperationException from the request all end in AccountAliasesRetrievalException.
 */
using Melvimex.Accounts;
using Melvimex.Communication;
using Melvimex.Core.Account.Exception;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Mail;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvimex.Core.Account.Provider
{
    public class AccountAliasProvider
    {
        private readonly IApiService _apiService;

        public AccountAliasProvider(IApiService apiService)
        {
            _apiService = apiService;
        }
        public async Task<HashSet<EmailAddress>> ForAccount(IAccount account)
        {
            try
            {
                var response = await _apiService.Request(apiClient =>
                    apiClient.Profile.AccountByUuid.Aliases.Get(account.AccountId), account);

                // The exclusion compares strings exactly and case-sensitively. An alias that
                // differs from the canonical address only in letter case is therefore kept in the
                // set.
                return response.HasOKContent() && response.ContentOK?.Items != null
                    ? response.ContentOK.Items
                        .Where(a => a.EmailAddress != account.EmailAddress.Canonical)
                        .Select(a => new EmailAddress(a.EmailAddress))
                        .ToHashSet()
                    : throw new AccountAliasesRetrievalException();
            }
            catch (InvalidOperationException)
            {
                throw new AccountAliasesRetrievalException();
            }
        }
    }
}
