/*
 * Contract that asynchronously processes a message, given by its Guid, on behalf of an account.
 */
using System;
using System.Threading.Tasks;
using Melvimex.Accounts;

namespace Melvimex.Core.Message.Processor.Contracts
{
    public interface ISigningOrderProcessor
    {
        Task Process(IAccount account, Guid melvimexMessageId);
    }
}
