/*
 * Decides once, at construction, whether a message may be sent to its account's connected
 * services, and sends it there by message id. CanSendToConnectedServices is fixed when the object
 * is built, so later revokes or changes to the service list do not change it.
 * SendToConnectedService returns false without calling the server when sending is not allowed.
 */
using System.Threading.Tasks;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class MessageWrapperConnectedServices
    {
        public MessageWrapper Wrapper { get; }
        public bool CanSendToConnectedServices { get; }

        public MessageWrapperConnectedServices(MessageWrapper messageWrapper)
        {
            Wrapper = messageWrapper;

            CanSendToConnectedServices = !Wrapper.RevokeDeleteStatus.IsRevoked
                                            && Wrapper.ZivMessage.Account.ConnectedServices.Services != null
                                            && Wrapper.ZivMessage.Account.ConnectedServices.Services.Count > 0;
        }

        public async Task<bool> SendToConnectedService(string serviceId)
        {
            bool sendSuccessful = false;
            // When sending is not allowed, the method returns false and makes no server call.
            if (CanSendToConnectedServices)
            {
                // sendSuccessful only becomes true when the server call completes and returns
                // true. In every other case the method returns false.
                await CallWrapper.WrapCallAsync(async () =>
                    sendSuccessful = await Wrapper.ZivMessage.Conversation.SendMessageToConnectedServiceAsync(Wrapper.Message.Id, serviceId));
            }
            return sendSuccessful;
        }
    }
}
