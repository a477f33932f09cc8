namespace Melvimex.Communication.Api.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// A file of a received message.
    /// </summary>
    public class FileInResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("fileType", NullValueHandling = NullValueHandling.Ignore)]
        public string FileType { get; set; }

        [JsonProperty("inline")]
        public bool Inline { get; set; }

        [JsonProperty("downloadable")]
        public bool? Downloadable { get; set; }

        [JsonProperty("openedBy")]
        public long OpenedBy { get; set; }
    }
}
