/*
 * Groups the download resource under a message and exposes its Content child. That child shares
 * the same ApiClient and sends the actual request.
 */
using System;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Download.Content;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Download
{
	public class DownloadResourceType
	{
		private readonly ApiClient proxy;

		public String Url => "conversations/{conversation_uuid}/messages/{message_id}/download";
		internal DownloadResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			Content = new ContentResourceType(proxy);
		}

		public ContentResourceType Content { get; private set; }
	}			
}
