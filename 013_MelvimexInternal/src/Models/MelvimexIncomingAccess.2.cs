/*
 * Tracks a recipient's download access to an incoming share. The share's access rights become a
 * list of challenges, and a grant token is fetched from the server. Initialize or
 * InitializeSyncSentItem must run first, because they set the share ID and the challenge list that
 * StartChallenge and SendChallenge use. Each successful server answer replaces the token, marks
 * the rights it lists as completed and recomputes FullAccess as no challenge still open. Changes
 * are announced through a fire-and-forget property-changed event, except on the sent-item sync
 * path, which awaits a reload of the conversation's messages instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Communication;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Http;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Models
{
	public class MelvimexIncomingAccess : MelvimexBase, IAccess
	{
		/// <summary>
		/// Replaced as a whole by SetGrantProperties on each initialization.
		/// </summary>
		private List<MelvimexAccessChallenge> _challenges = new List<MelvimexAccessChallenge>();

		private readonly IMelvimexIncomingConversation _conversation;

		private string _accessGrant;
		private bool _fullAccess;
		private string _shareId;

		public string AccessGrant => _accessGrant;
		public string ShareId => _shareId;
		public List<MelvimexAccessChallenge> Challenges { get => _challenges; set => _challenges = value; }
		public IMelvimexIncomingConversation Conversation => _conversation;
		public bool FullAccess => _fullAccess;

		public MelvimexIncomingAccess(IMelvimexIncomingConversation conversation)
		{
			_conversation = conversation;
		}
		public async Task Initialize(GetOKContent shareContent)
		{
			SetGrantProperties(shareContent);

			await GetGrant();
		}
		/// <summary>
		/// Same as Initialize, but raises no event and reloads the conversation's messages instead.
		/// </summary>
		public async Task InitializeSyncSentItem(GetOKContent shareContent)
		{
			SetGrantProperties(shareContent);

			await GetGrant(triggerPropertyChangedEvent: false);
		}
		/// <summary>
		/// Clears the token and the full-access flag, then asks the server for the grant again.
		/// </summary>
		public async Task Reset()
		{
			_accessGrant = null;
			_challenges.Map(c => c.Completed = false);
			_fullAccess = false;

			await GetGrant();
		}
		public async Task<bool> SendChallenge(string id, string response)
		{
			var accessRight = _challenges.FirstOrDefault(c => c.Id == id);
			// An unknown challenge ID returns false without contacting the server.
			if (accessRight == null) return false;

			try
			{
				// Posts the current grant together with the answer; the reply carries a new token
				// and the IDs of the rights now satisfied.
				var grantResponse = await MelvimexCore.Get<Core.Http.Service.Contracts.IApiService>().Request(
					apiClient => apiClient.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Post(
						_shareId,
						id,
						new PostRequestParameter
						{
							DownloadGrant = _accessGrant,
							Response = response
						}), _conversation.Account);
				if (grantResponse.HasOKContent())
				{
					_accessGrant = grantResponse.ContentOK.Token;
					// Only ever sets Completed to true; rights missing from the reply keep their
					// earlier state.
					_challenges.Where(c => grantResponse.ContentOK.AccessRights.Contains(c.Id)).Map(c => c.Completed = true);
					// With two challenges and one completed this is false; with an empty list it
					// is true.
					_fullAccess = !_challenges.Any(c => !c.Completed);

					RunAndForget(() =>
					{
						OnPropertyChanged(EPropertyChanged.Default);
					});

					return true;
				}
			}
			catch (InvalidOperationException)
			{
				return false;
			}

			return false;
		}
		public async Task<bool> StartChallenge(string id)
		{
			var challenge = _challenges.FirstOrDefault(c => c.Id == id);

			if (challenge != null)
			{
				// Only SMS challenges need a PUT to the server to begin; other types return true
				// without a request.
				if (challenge.RightType == EAccessRightType.Sms)
				{
					var grantResponse = await MelvimexCore.Get<Core.Http.Service.Contracts.IApiService>().Request(
						apiClient => apiClient.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Put(_shareId, id), 
						_conversation.Account);
					// Either 202 Accepted or OK counts as started.
					return grantResponse.StatusCode == HttpStatusCode.Accepted || grantResponse.IsOK;
				}
				return true;
			}
			else return false;
		}

		private async Task GetGrant(bool triggerPropertyChangedEvent = true)
		{
			// Reads the share ID from the conversation rather than from _shareId.
			var grantResponse = await MelvimexCore.Get<Core.Http.Service.Contracts.IApiService>().Request(apiClient => apiClient.SharesIn.InShareUuid.Grant.Get(_conversation.ShareId), _conversation.Account);
			if (grantResponse.HasOKContent())
			{
				_accessGrant = grantResponse.ContentOK.Token;
				// Rights that are not in the local challenge list are ignored.
				grantResponse.ContentOK.AccessRights.Map(x =>
				{
					var challenge = _challenges.FirstOrDefault(c => c.Id == x);
					if (challenge != null) challenge.Completed = true;
				});
				_fullAccess = !_challenges.Any(c => !c.Completed);

				if (triggerPropertyChangedEvent)
				{
					RunAndForget(() =>
					{
						OnPropertyChanged(EPropertyChanged.Default);
					});
				}
				else
				{
					await _conversation.GetAllMessagesAsync();
				}
			}
			else
			{
				// On failure, the token and full access are cleared, but each challenge's
				// Completed flag is left as it was.
				_accessGrant = null;
				_fullAccess = false;
				if (triggerPropertyChangedEvent)
				{
					RunAndForget(() =>
					{
						OnPropertyChanged(EPropertyChanged.Default);
					});
				}
				else
				{
					await _conversation.GetAllMessagesAsync();
				}
			}
		}

		private void SetGrantProperties(GetOKContent shareContent)
		{
			_shareId = shareContent.Id;
			// Every challenge starts incomplete; GetGrant then marks the ones the server already
			// reports as granted.
			_challenges = shareContent.AccessRights.Select(c => new MelvimexAccessChallenge
			{
				ChallengeInformation = c.ChallengeInformation,
				Completed = false,
				Id = c.Id,
				RightType = c.AccessType
			}).ToList();
		}
	}
}
