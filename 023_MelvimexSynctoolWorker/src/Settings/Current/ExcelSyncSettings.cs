/*
 * Carries one setting, the Excel file path, which is stored under the XML element ExcelFilePath.
 */
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    [System.Serializable()]
    public class ExcelSyncSettings
    {
        [XmlElement(ElementName = "ExcelFilePath")]
        public string ExcelFilePath { get; set; }
    }
}
