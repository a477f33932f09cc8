/*
 * Declines a document for an account, authorised by a previously retrieved download grant token.
 */
using System.Threading.Tasks;
using Melvimex.Accounts;

namespace Melvimex.Sign.Document.Service.Contracts
{
    public interface IDocumentDeclineService
    {
        Task Decline(Sign.Document.Model.Document document, IAccount account, string downloadGrantToken);
    }
}
