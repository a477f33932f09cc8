/*
 * Upload input for the picture Post: the byte stream to send and its optional length.
 */
using System.IO;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Profile.Picture
{
    public class PostRequestParameter {
        public Stream DataStream { get; set; }
        public long? ContentLength { get; set; }
    }
}
