/*
 * Holds per-message ids and flags that are stored as a Base64 string of UTF-8 JSON; Encode builds
 * that string and Decode reverses it. Two flags are written under short JSON names, and the
 * inheritance flag is left out of the JSON entirely.
 */
using Newtonsoft.Json;
using System;
using System.Text;

namespace Melvimex.Office.Interop.Messages
{
    internal class MelvimexMessageUserProperty
    {
        public long? MessageIndex { get; set; }
        public string MelvimexMessageId { get; set; }
        public bool IsFooterSet { get; set; }

        [JsonProperty("fa")]
        public bool FakeAttachmentIconPlaced { get; set; }

        [JsonProperty("si")]
        public bool IsSecureMailIconSet { get; set; }

        [JsonIgnore]
        public bool PropertiesInheritedFromParent { get; set; }

        public static MelvimexMessageUserProperty Decode(string encodedString)
        {
            try
            {
                byte[] data = Convert.FromBase64String(encodedString);
                string decodedString = Encoding.UTF8.GetString(data);

                return JsonConvert.DeserializeObject<MelvimexMessageUserProperty>(decodedString);
            }
            catch
            {
                // Bad Base64, bad JSON and null input all end here and yield null, so callers must
                // check for null.
                return null;
            }
        }

        public string Encode()
        {
            string jsonString = JsonConvert.SerializeObject(this);
            byte[] bytes = Encoding.UTF8.GetBytes(jsonString);
            return Convert.ToBase64String(bytes);
        }
    }
}
