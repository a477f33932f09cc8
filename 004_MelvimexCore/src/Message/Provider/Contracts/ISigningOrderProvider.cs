/*
 * Returns, for a message Guid, a sequence of notification suppression strings.
 */
using System;
using System.Collections.Generic;

namespace Melvimex.Core.Message.Provider.Contracts
{
    public interface ISigningOrderProvider
    {
        IEnumerable<string> GetNotificationSuppressionsList(Guid melvimexMessageId);
    }
}
