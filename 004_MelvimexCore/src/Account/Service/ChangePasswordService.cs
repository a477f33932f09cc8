/*
 * Changes an account's password through the password service using the account's access token,
 * then clears its must-change-password flag.
 */
using Melvimex.Accounts;
using Melvimex.Core.Authentication.Service.Contracts;
using System.Threading.Tasks;

namespace Melvimex.Core.Account.Service
{
    public class ChangePasswordService
    {
        private readonly IPasswordService _passwordService;

        public ChangePasswordService(IPasswordService passwordService)
        {
            _passwordService = passwordService;
        }
        public async Task ChangePassword(IAccount account, string oldPassword, string newPassword)
        {
            await _passwordService.ChangePassword(oldPassword, newPassword, account.AccessToken);
            // This line is reached only if the change call completes without throwing, so a failed
            // change leaves the flag set.
            account.MustChangePassword = false;
        }
    }
}
