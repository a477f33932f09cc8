/*
 * Answers questions about the sign documents in a message's sign session, keyed by message ID.
 * Each method fetches the session from the session provider. A missing session, or one without
 * uploaded documents, is the empty case: no IDs, no sign documents, or nothing left to prepare.
 * The preparation check asks the get controller about each document in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Core.Message.Provider.Contracts;
using Melvimex.Sign.Document.Controller.Contracts;
using Melvimex.Sign.Session.Provider.Contracts;

namespace Melvimex.Sign.Document.Provider
{
    public class MelvimexNestDocumentsProvider : IMelvimexNestDocumentsProvider
    {
        private readonly ISignSessionProvider _signSessionProvider;
        private readonly IGetController _getController;

        public MelvimexNestDocumentsProvider(
            ISignSessionProvider signSessionProvider,
            IGetController getController
        )
        {
            _signSessionProvider = signSessionProvider;
            _getController = getController;
        }

        public IEnumerable<string> ByMelvimexMessageId(Guid melvimexMessageId)
        {
            var session = _signSessionProvider.ByMelvimexMessageId(melvimexMessageId);

            if (session is null)
            {
                return Enumerable.Empty<string>();
            }

            if (!session.ViewModel.HasUploadedDocuments)
            {
                return Enumerable.Empty<string>();
            }

            // Select is deferred, so the OriginalIds are read when the caller enumerates the
            // result, from the session's document list as it is at that moment.
            return session.ViewModel.Documents.Select(d => d.Document.OriginalId);
        }

        public bool HasSignDocuments(Guid melvimexMessageId)
        {
            var session = _signSessionProvider.ByMelvimexMessageId(melvimexMessageId);

            if (session is null)
            {
                return false;
            }

            return session.ViewModel.HasUploadedDocuments;
        }

        public async Task<bool> CheckAreSignDocumentsPrepared(
            Accounts.IAccount account,
            Guid melvimexMessageId
        )
        {
            var session = _signSessionProvider.ByMelvimexMessageId(melvimexMessageId);

            // No session or no uploaded documents counts as prepared (true), since there is
            // nothing to wait for.
            if (session is null || !session.ViewModel.HasUploadedDocuments)
            {
                return true;
            }

            // Documents are checked one after another, and the loop stops at the first one that is
            // not prepared, so later documents are not queried.
            foreach (var document in session.ViewModel.Documents)
            {
                var result = await _getController.VerifyIfDocumentIsPrepared(document, account);

                if (!result)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
