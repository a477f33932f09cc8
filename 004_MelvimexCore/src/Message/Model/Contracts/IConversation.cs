/*
 * Extends IMelvimexConversation with the conversation's message responses and its file names, both
 * exposed as read-only sequences.
 */
using System.Collections.Generic;
using Melvimex.Communication.Api.Models;
using Melvimex.Messages;

namespace Melvimex.Core.Message.Model.Contracts
{
    public interface IConversation : IMelvimexConversation
    {
        IEnumerable<ConversationMessageResponse> Messages { get; }

        IEnumerable<string> FileNames { get; }
    }
}
