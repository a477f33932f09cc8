using System;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download
{
    /// <summary>
    /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}/download
    /// </summary>
    public class DownloadResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}/download/content
        /// </summary>
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.ContentResourceType Content { get;private set; }
        /// <summary>
        /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}/download
        /// </summary>
        internal DownloadResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

            // The content child shares this client. This type itself has no request method.
            this.Content = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.ContentResourceType(proxy);
        }

        public string Url
        {
            get { return "shares_in/{in_share_uuid}/files/{file_uuid}/download"; }
        }
    }
}
