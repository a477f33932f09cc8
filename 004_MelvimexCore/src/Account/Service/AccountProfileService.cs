/*
 * Asks the profile API for the account's progress and records two flags on the account: whether a
 * second factor still needs setting up, and whether proof of delivery exists. It then returns a
 * matching status. A response without OK content throws ProfileProgressVerificationException and
 * leaves both flags unchanged.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication;
using Melvimex.Core.Account.Exception;
using Melvimex.Core.Account.Model;
using Melvimex.Core.Account.Service.Contracts;
using Melvimex.Core.Http.Service.Contracts;

namespace Melvimex.Core.Account.Service
{
    public class AccountProfileService : IAccountProfileService
    {
        private readonly IApiService _apiService;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountProfileService"/> class.
        /// </summary>
        /// <param name="apiService">A <see cref="IApiService"/> implementation.</param>
        public AccountProfileService(IApiService apiService)
        {
            _apiService = apiService;
        }
        #endregion Constructors

        #region IAccountProfileService Members
        public async Task<ProfileProgressVerification> VerifyProfileProgress(IAccount account)
        {
            var profileProgressResponse = await _apiService.Request(apiClient =>
                apiClient.Profile.Progress.Get(), account);

            if (!profileProgressResponse.HasOKContent())
            {
                throw new ProfileProgressVerificationException();
            }

            // Both flags are set before the status is chosen, and the status is then read back
            // from the account property.
            account.Requires2FASetup = !profileProgressResponse.ContentOK.HasSecondAuthenticationFactor;
            account.HasProofOfDelivery = profileProgressResponse.ContentOK.HasProofOfDelivery;

            // Example: HasSecondAuthenticationFactor false makes Requires2FASetup true, giving
            // MissingSecondAuthenticationFactor; true gives Complete.
            return account.Requires2FASetup ?
                new(ProfileProgressStatus.MissingSecondAuthenticationFactor) :
                new(ProfileProgressStatus.Complete);
        }
        #endregion IAccountProfileService Members
    }
}
