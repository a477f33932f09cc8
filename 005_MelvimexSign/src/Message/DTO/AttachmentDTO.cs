/*
 * Defines the JSON shape of the sign attachment: an object whose "documents" array holds items
 * with a "uuid" property. The getter-only list starts empty and is filled by adding to it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Melvimex.Sign.Message.DTO
{
    public class AttachmentDTO
    {
        [JsonProperty("documents")]
        public List<DocumentDTO> Documents { get; } = new List<DocumentDTO>();
    }

    public class DocumentDTO
    {
        [JsonProperty("uuid")]
        public string Uuid { get; }

        public DocumentDTO(string uuid)
        {
            Uuid = uuid;
        }
    }
}
