/*
 * View model of a message, exposing its account, its access details and the view models of its
 * attached files.
 */
using System.Collections.Generic;
using Melvimex.Accounts;
using Melvimex.Core.Message.Model.Contracts;

namespace Melvimex.Core.Message.ViewModel.Contracts
{
    public interface IMessageViewModel
    {
        IAccount Account { get; }

        IAccess Access { get; }

        IEnumerable<IAttachedFileViewModel> AttachedFiles { get; }
    }
}
