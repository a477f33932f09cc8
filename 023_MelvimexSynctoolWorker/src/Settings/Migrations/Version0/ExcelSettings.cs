/*
 * Legacy Excel source settings holding only the workbook path, serialized under the ExcelFilePath
 * element.
 */
using System;
using System.Xml.Serialization;

namespace Melvimex.Synctool.Worker.Settings.Migrations.Version0;

[Serializable]
public class ExcelSettings
{
    [XmlElement(ElementName = "ExcelFilePath")]
    public string ExcelFilePath { get; set; }

}
