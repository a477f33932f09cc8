/*
 * Describes access to a message: a grant, a share id, whether access is full, and an asynchronous
 * Reset.
 */
using System.Threading.Tasks;

namespace Melvimex.Core.Message.Model.Contracts
{
    public interface IAccess
    {
        string AccessGrant { get; }

        string ShareId { get; }

        bool FullAccess { get; }

        Task Reset();
    }
}
