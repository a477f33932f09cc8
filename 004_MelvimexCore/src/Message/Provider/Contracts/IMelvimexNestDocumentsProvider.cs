/*
 * Answers three questions about a message identified by its Guid. It reports whether the message
 * has sign documents and returns the document strings belonging to it. For a given account, it
 * also checks asynchronously whether those sign documents are prepared.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Accounts;

namespace Melvimex.Core.Message.Provider.Contracts
{
    public interface IMelvimexNestDocumentsProvider
    {
        bool HasSignDocuments(Guid melvimexMessageId);
        IEnumerable<string> ByMelvimexMessageId(Guid melvimexMessageId);
        Task<bool> CheckAreSignDocumentsPrepared(IAccount account, Guid melvimexMessageId);
    }
}
