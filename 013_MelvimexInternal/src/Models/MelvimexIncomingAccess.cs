/*
 * Tracks what an incoming share requires before its content may be downloaded: the access
 * challenges, the download grant token, and whether every challenge is completed. Initialize
 * copies the challenges from the share data, then requests the grant, whose returned access-right
 * IDs mark challenges completed. StartChallenge asks the server to begin an SMS challenge, and
 * SendChallenge posts the recipient's answer with the current grant and stores the new token.
 * Reset clears this state and fetches the grant again. Changes are announced through
 * OnPropertyChanged or, for synced sent items, by reloading the conversation's messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid;
using Melvimex.Communication;
using System.Net;

namespace Melvimex.Internal.Models
{ 
    public class MelvimexIncomingAccess : MelvimexBase, IAccess
    {
        public string AccessGrant { get; private set; }

        public string ShareId { get; private set; }

        public IMelvimexIncomingConversation Conversation { get; }

        /// <summary>
        /// Recomputed as Challenges.All(Completed); All returns true on an empty list, so a share
        /// with no access rights counts as fully accessible once a grant request succeeds.
        /// </summary>
        public bool FullAccess { get; private set; }

        public List<MelvimexAccessChallenge> Challenges { get; set; } = new List<MelvimexAccessChallenge>();

        public MelvimexIncomingAccess(IMelvimexIncomingConversation conversation)
        {
            Conversation = conversation;
        }

        public async Task Initialize(Communication.Api.Resources.SharesIn.InShareUuid.GetOKContent shareContent)
        {
            SetGrantProperties(shareContent);
            await GetGrant();
        }

        /// <summary>
        /// Does what Initialize does but passes false to GetGrant, which then awaits
        /// Conversation.GetAllMessagesAsync instead of raising the property change.
        /// </summary>
        public async Task InitializeSyncSentItem(Communication.Api.Resources.SharesIn.InShareUuid.GetOKContent shareContent)
        {
            SetGrantProperties(shareContent);

            // Start synchrone calls
            await GetGrant(false);
        }

        public async Task Reset()
        {
            AccessGrant = null;
            // Only the Completed flags are cleared; the challenge list and ShareId stay, so the
            // following grant request can mark challenges again.
            Challenges.Map(c => c.Completed = false);
            FullAccess = false;
            await GetGrant();
        }

        public async Task<bool> SendChallenge(string id, string response)
        {
            MelvimexAccessChallenge challenge = Challenges.FirstOrDefault(c => c.Id == id);

            // An ID that is not in Challenges fails without any request.
            if (challenge == null) return false;

            try
            {
                var postResult = await MelvimexCore.Get<IApiService>().Request(
                    apiClient => apiClient.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Post(ShareId, id,
                    new PostRequestParameter()
                    {
                        DownloadGrant = AccessGrant,
                        Response = response
                    }),
                    Conversation.Account);

                // Check the status code
                if (postResult.HasOKContent())
                {
                    // Set new download grant
                    AccessGrant = postResult.ContentOK.Token;

                    // Set completed status to rightids
                    Challenges.Where(c => postResult.ContentOK.AccessRights.Contains(c.Id)).Map(c => c.Completed = true);

                    // Check if all challenges are completed
                    FullAccess = Challenges.All(c => c.Completed);

                    // Notify all subscribers that something has changed
                    RunAndForget(() => OnPropertyChanged(EPropertyChanged.NewMessageOrContent));

                    // Return succes
                    return true;
                }
                else
                    return false;
            }
            catch (System.InvalidOperationException)
            {
                // Only InvalidOperationException becomes false here; other exceptions reach the
                // caller.
                return false;
            }
        }

        public async Task<bool> StartChallenge(string id)
        {
            MelvimexAccessChallenge challenge = Challenges.FirstOrDefault(c => c.Id == id);
            
            if(challenge != null)
            {
                // Only SMS challenges need a server call to start; any other type is reported as
                // started at once.
                if (challenge.RightType == EAccessRightType.Sms)
                {
                    var response = await MelvimexCore.Get<IApiService>().Request(
                        apiClient => apiClient.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Put(ShareId, id),
                        Conversation.Account);

                    // A 202 Accepted status or a response that IsOK reports as OK counts as
                    // success.
                    return response.StatusCode == HttpStatusCode.Accepted || response.IsOK;
                }
                else
                    return true;
            }

            return false;
        }

        /// <summary>
        /// When triggerPropertyChangedEvent is true, listeners are notified through RunAndForget
        /// without awaiting; when false, the method instead awaits reloading the conversation's
        /// messages. The request uses Conversation.ShareId.
        /// </summary>
        async Task GetGrant(bool triggerPropertyChangedEvent = true)
        {
            // Now retrieve the grant with the rightids which are given
            var getGrantResult = await MelvimexCore.Get<IApiService>().Request(
            apiClient => apiClient.SharesIn.InShareUuid.Grant.Get(Conversation.ShareId, null),
            Conversation.Account);

            // Check the status code
            if (getGrantResult.HasOKContent())
            {
                // Put in field
                AccessGrant = getGrantResult.ContentOK.Token;

                // Set completed status to rightids
                getGrantResult.ContentOK.AccessRights.Map(x => 
                {
                    // Access-right IDs that match no challenge are ignored, and this step only
                    // sets flags, never clears them.
                    var challenge = Challenges.FirstOrDefault(a => a.Id == x);
                    if (challenge != null)
                        challenge.Completed = true;
                });

                // Check if all challenges are completed
                FullAccess = Challenges.All(c => c.Completed);

                if (triggerPropertyChangedEvent)
                    RunAndForget(() => OnPropertyChanged(EPropertyChanged.NewMessageOrContent));
                else
                    await Conversation.GetAllMessagesAsync();
            }
            else
            {
                // Reset properties
                AccessGrant = null;
                // On failure the token and FullAccess are cleared, but the challenges keep their
                // earlier Completed flags.
                FullAccess = false;

                if (triggerPropertyChangedEvent)
                    RunAndForget(() => OnPropertyChanged(EPropertyChanged.NewMessageOrContent));
                else
                    await Conversation.GetAllMessagesAsync();
            }
        }

        private void SetGrantProperties(Communication.Api.Resources.SharesIn.InShareUuid.GetOKContent shareContent)
        {
            ShareId = shareContent.Id;
            // Replaces the list with new objects that are all marked incomplete, so any earlier
            // progress is dropped.
            Challenges = shareContent.AccessRights.Select(c => new MelvimexAccessChallenge()
            {
                ChallengeInformation = c.ChallengeInformation,
                Completed = false,
                Id = c.Id,
                RightType = c.AccessType
            }).ToList();
        }
    }
}
