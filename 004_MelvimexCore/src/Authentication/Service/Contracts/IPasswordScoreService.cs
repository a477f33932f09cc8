/*
 * Contract that asynchronously computes a PasswordScore for a given password.
 */
using System.Threading.Tasks;
using Melvimex.Core.Authentication.Model;

namespace Melvimex.Core.Authentication.Service.Contracts
{
    public interface IPasswordScoreService
    {
        Task<PasswordScore> GetPasswordScore(string password);
    }
}
