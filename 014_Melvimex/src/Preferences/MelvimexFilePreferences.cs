/*
 * Describes one file entry. It nests an identifier object and a transformations object, and adds
 * flags for embedding, inline placement, removal and security, a flag under "int", a path and a
 * server id.
 */
using Newtonsoft.Json;

namespace Melvimex.Preferences
{
    public class MelvimexFilePreferences : MelvimexPreferencesBase
    {
        /// <summary>
        /// Both nested objects are created up front, so a newly constructed instance has a non-null
        /// Identifier and Transformations even when the JSON omits "id" or "trans".
        /// </summary>
        public MelvimexFilePreferences()
        {
            Identifier = new MelvimexFileIdPreferences();
            Transformations = new MelvimexFileTransformationsPreferences();
        }

        [JsonProperty("id")]
        public MelvimexFileIdPreferences Identifier { get; set; }

        [JsonProperty("int")]
        public bool IsAttachedViaMelvimex { get; set; }

        [JsonProperty("emb")]
        public bool IsEmbedded { get; set; }

        [JsonProperty("inl")]
        public bool IsInline { get; set; }

        [JsonProperty("serv")]
        public string OnServerID { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("rem")]
        public bool Removable { get; set; }
        
        [JsonProperty("sec")]
        public bool Secured { get; set; }

        [JsonProperty("trans")]
        public MelvimexFileTransformationsPreferences Transformations { get; set; }
    }
}
