/*
 * Sits under a message as the logs resource and only creates the Download child. It passes on the
 * same ApiClient, so nested calls use one client and one access token.
 */
using System;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs.Download;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs
{
	public class LogsResourceType
	{
		private readonly ApiClient proxy;

		public String Url => "conversations/{conversation_uuid}/messages/{message_id}/logs";
		internal LogsResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			Download = new DownloadResourceType(proxy);
		}

		public DownloadResourceType Download { get; private set; }
	}			
}
