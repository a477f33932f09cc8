/*
 * Contract for changing the password from old to new, authorized by an access token.
 */
using System.Threading.Tasks;
using Melvimex.Http;

namespace Melvimex.Core.Authentication.Service.Contracts
{
    public interface IPasswordService
    {
        Task ChangePassword(string oldPassword, string newPassword, Token accessToken);
    }
}
