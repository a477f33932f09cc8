/*
 * String dictionary that converts to and from JSON, and to and from XML in which each entry is an
 * element named after its key. StringDictionary stores keys in lowercase, so keys come back
 * lowercased from both formats.
 */
namespace Melvimex.Collections
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Text.Json;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    public class SerializableStringDictionary : StringDictionary, IXmlSerializable
    {
        public static SerializableStringDictionary FromJsonString(string data)
        {
            var result = new SerializableStringDictionary();

            // A JSON 'null' deserializes to null and gives an empty dictionary; keys differing
            // only in case collapse into one, and the last one wins through the indexer.
            var dict = JsonSerializer.Deserialize<Dictionary<string, string>>(data);
            if (dict != null)
            {
                foreach (var kvp in dict)
                {
                    result[kvp.Key] = kvp.Value;
                }
            }

            return result;
        }

        public Dictionary<string, string> AsDictionary()
        {
            var dct = new Dictionary<string, string>();

            foreach (string key in this.Keys)
            {
                dct[key] = this[key];
            }

            return dct;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty element holds no entries; reading past it leaves the reader after the
            // element.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.Read();
            // Each child is read as key = element name and value = its text, so <color>red</color>
            // adds color → red; Add throws if the key already exists.
            while (reader.MoveToContent() != XmlNodeType.EndElement)
            {
                var key = reader.LocalName;
                reader.Read();
                var value = reader.ReadContentAsString();
                reader.ReadEndElement();
                this.Add(key, value);
            }

            reader.ReadEndElement();
        }

        public string ToJsonString()
        {
            return JsonSerializer.Serialize(this.AsDictionary());
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (string? key in this.Keys)
            {
                var value = this[key];

                // Values that are empty or only whitespace are dropped, so they do not survive an
                // XML round trip.
                if (string.IsNullOrWhiteSpace(value))
                {
                    // don't save empty values
                    continue;
                }

                writer.WriteStartElement(key);
                writer.WriteValue(value);
                writer.WriteEndElement();
            }
        }
    }
}
