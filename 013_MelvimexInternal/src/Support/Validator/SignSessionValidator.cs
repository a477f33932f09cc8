using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Core.Message.Provider.Contracts;
using Melvimex.Internal.Support.Validator.Contracts;

namespace Melvimex.Internal.Support.Validator
{
    public class SignSessionValidator:ISignSessionValidator
    {
        private readonly IUIController _melvimexUIController;
        private readonly HashSet<Guid> _endedSessionIds = new HashSet<Guid>();

        public SignSessionValidator(IUIController melvimexUIController)
        {
            _melvimexUIController = melvimexUIController;
        }

        /// <summary>
        /// Always hides the sign pane first, then reports whether the message has any nest
        /// documents and its session was not ended before; a null or empty set gives false.
        /// </summary>
        public bool EvaluateEndingSession(Guid melvimexMessageId)
        {
            _melvimexUIController.ToggleMelvimexSignPane(false);
            var nestDocumentIds = MelvimexCore.Get<IMelvimexNestDocumentsProvider>().ByMelvimexMessageId(melvimexMessageId);
            return nestDocumentIds is null || !nestDocumentIds.Any() ? false : _endedSessionIds.Add(melvimexMessageId);
        }
    }
}
