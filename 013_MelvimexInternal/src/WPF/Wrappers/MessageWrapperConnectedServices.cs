/*
 * Decides once, at construction, whether a message may go to the account's connected services, and
 * forwards a send request for a given service to the conversation.
 */
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Wrapper for the connected services methods of a MessageWrapper
    /// </summary>
    public class MessageWrapperConnectedServices
    {
        public bool CanSendToConnectedServices { get; }
        public MessageWrapper Wrapper { get; }

        public MessageWrapperConnectedServices(MessageWrapper messageWrapper)
        {
            Wrapper = messageWrapper;
            // Requires the message to be unrevoked and at least one connected service; a null
            // service list counts as zero. The value is fixed here and not recomputed later.
            CanSendToConnectedServices = !Wrapper.RevokeDeleteStatus.IsRevoked && (Wrapper.ZivMessage.Account.ConnectedServices.Services?.Count ?? 0) > 0;
        }

        public async Task<bool> SendToConnectedService(string serviceId)
        {
            // Stays false when sending isn't allowed; otherwise it holds what the conversation's
            // send call returned.
            bool sendSuccessful = false;
            if (CanSendToConnectedServices)
            {
                await CallWrapper.WrapCallAsync(async () =>
                {
                    sendSuccessful = await Wrapper.ZivMessage.Conversation.SendMessageToConnectedServiceAsync(Wrapper.Message.Id, serviceId);
                    return sendSuccessful;
                });
            }
            return sendSuccessful;
        }
    }
}
