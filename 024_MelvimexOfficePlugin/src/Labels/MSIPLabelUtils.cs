using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.OfficePlugin.Models;
using Melvimex.OfficePlugin.Models.Mapi;

namespace Melvimex.OfficePlugin.Labels
{
    /// <summary>
    /// Defining the MSIP class
    /// </summary>
    internal static class MSIPLabelUtils
    {
        /// <summary>
        /// Gets the MSIP MAPI Property definition
        /// </summary>
        private static readonly MapiPropertyDefinition _msip_definition = new MapiPropertyDefinition()
        {
            Name = "MSIP_Label",
            Schema = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/msip_labels/0x0000001F"

        };

        #region (Mail) Get Labels

        /// <summary>
        /// Gets the MSIP label for a certain mailitem from its MAPI property
        /// </summary>
        /// <param name="mailItem">The mailitem from which we want the info</param>
        /// <returns>MSIP label from supplied mailitem</returns>
        internal static MailProperty GetMsipLabel(MailItem mailItem)
        {
            MapiProperty msipProperty = GetMsipMapiProperty(mailItem);

            // A mail without the property gives null, not a MailProperty with an empty value.
            if (null != msipProperty)
            {
                return new MailProperty() { Name = msipProperty.MapiPropertyDefinition.Name, Value = msipProperty.Value };
            }

            return null;
        }

        #endregion

        #region (File) Get Labels

        /// <summary>
        /// Gets the MSIP label for a certain file from custom properties
        /// </summary>
        /// <param name="filePath">The file from which we want the info</param>
        /// <returns>MSIP label from supplied filePath</returns>
        internal static MSIPLabel GetMsipLabel(string filePath)
        {
            // Get the properties
            List<Tuple<string, string>> effectivePropertyList = null;

            if (IsWordDocument(filePath))
            {
                // The document is opened for reading only, sharing the file with other processes.
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (WordprocessingDocument wordDocument = WordprocessingDocument.Open(stream, false))
                {
                    effectivePropertyList = GetMsipLabelFromOfficeDocument(wordDocument);
                }
            }
            else if (IsPresentation(filePath))
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (PresentationDocument presentationDocument = PresentationDocument.Open(stream, false))
                {
                    effectivePropertyList = GetMsipLabelFromOfficeDocument(presentationDocument);
                }
            }
            else if (IsSpreadSheet(filePath))
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Open(stream, false))
                {
                    effectivePropertyList = GetMsipLabelFromOfficeDocument(spreadsheetDocument);
                }
            }

            // An unknown file type leaves the list null, which GetMsipLabel turns into a null
            // result.
            return GetMsipLabel(effectivePropertyList);
        }

        // GetMsipLabelFromOfficeDocument
        // Returns the MSIP properties from the custom properties of the document
        private static List<Tuple<string, string>> GetMsipLabelFromOfficeDocument(object officeDocument)
        {
            // dynamic lets the three document types share one CustomFilePropertiesPart access. Any
            // other type leaves this null, and the method returns an empty list.
            dynamic documentPart = null;

            if (officeDocument is PresentationDocument)
            {
                documentPart = (PresentationDocument)officeDocument;
            }
            else if (officeDocument is WordprocessingDocument)
            {
                documentPart = (WordprocessingDocument)officeDocument;
            }
            else if (officeDocument is SpreadsheetDocument)
            {
                documentPart = (SpreadsheetDocument)officeDocument;
            }

            List<Tuple<string, string>> returnList = new List<Tuple<string, string>>();

            // Check if a custom property was set
            if (documentPart?.CustomFilePropertiesPart != null)
            {
                foreach (CustomDocumentProperty item in documentPart.CustomFilePropertiesPart.Properties)
                {
                    // If we found a property that begins with "MSIP_" (because there is more than 1!), it means we set the props
                    if (item.Name != null && item.Name.Value?.StartsWith("MSIP_Label") == true)
                    {
                        returnList.Add(new Tuple<string, string>(item.Name.Value, item.InnerText));

                        MelvimexCore.Get<ILogger>().LogMessage(string.Format("Found property '{0}' with value '{1}'", item.Name, item.InnerText), Common.Types.ELogLevel.Info);
                    }
                }
            }

            return returnList;
        }
        #endregion

        #region (Mail) Set Labels

        /// <summary>
        /// Sets an MSIP label to an Outlook email
        /// </summary>
        /// <param name="mailItem">The mailItem to set the MSIP label on</param>
        /// <param name="id">The ID of the siteid</param>
        /// <param name="tentantId">The tentant ID</param>
        /// <param name="enabled">Always true, currently encryptiondefaultvalue is set to Encrypt-Only and otherwise the attachments can be removed.</param>
        public static void SetMsipLabel(MailItem mailItem, string id, string tentantId, bool enabled)
        {
            // enabled is passed on as given; this overload builds the label and delegates.
            var label = new MSIPLabel(id, enabled, tentantId);
            SetMsipLabel(mailItem, label);
        }

        /// <summary>
        /// Sets an MSIP label to an Outlook email from an MSIPLabel instance
        /// </summary>
        /// <param name="mailItem">MailItem instance to set the label on</param>
        /// <param name="labelToSet">Label to set</param>
        internal static void SetMsipLabel(MailItem mailItem, MSIPLabel labelToSet)
        {
            // Construct the property
            var property = new MapiProperty()
            {
                Value = labelToSet.ToString(),
                MapiPropertyDefinition = _msip_definition
            };

            // Write the a MAPI property to Outlook, carefull because Redemption is used to bypass the Outlook API restrictions for Mapi properties!
            MapiPropertyUtils.SetMapiProperty(mailItem, property);
        }
        /// <summary>
        /// Sets the msip label of the first found msip attachment to the mail
        /// </summary>
        /// <param name="mailItem">MailItem instance to set the label on</param>
        /// <param name="message">Where the messageFiles should be retrieved from which are interpreted for MSIP</param>
        /// <param name="removeMailLabelIfNoneFoundInAttachments">Removes tag from the mail if no attachments found with labels.</param>
        public static void SetMsipAttachmentLabelToMail(MailItem mailItem, IMelvimexMessageOutlookEmail message, bool removeMailLabelIfNoneFoundInAttachments = false)
        {
            List<MSIPLabel> foundMSIPLabels = new List<MSIPLabel>();
            // When it is not null
            if (message != null)
            {
                // Check if there are any files to possibly set the MSIP Label on as attachement
                if (message?.MessageFiles?.Files?.Count > 0)
                {
                    // Every attachment is opened, even after a label has been found; an attachment
                    // that throws while being read stops the whole method before the mail is
                    // touched.
                    foreach (var file in message.MessageFiles.Files)
                    {
                        MSIPLabel foundLabel = GetMsipLabel(file.Path);
                        if (foundLabel != null)
                        {
                            foundMSIPLabels.Add(foundLabel);
                        }
                    }
                }
            }

            // If there are found MSIP Labels in attachments, use the first found one, otherwise remove the label from the email
            if (foundMSIPLabels.Count > 0)
            {
                // The first labelled attachment in file order wins; labels of later attachments
                // are ignored.
                SetMsipLabel(mailItem, foundMSIPLabels[0]);
            }
            else if (removeMailLabelIfNoneFoundInAttachments)
            {
                // With no labelled attachment and the flag left false, the mail keeps whatever
                // label it already had.
                RemoveMsipLabel(mailItem);
            }
        }

        #endregion

        #region (File) Set Labels

        /// <summary>
        /// Sets an MSIP label to a file/document
        /// </summary>
        /// <param name="filePath">The filepath of the document</param>
        /// <param name="id">The ID of the siteid</param>
        /// <param name="tentantId">The tentant ID</param>
        /// <param name="enabled">Always true, currently encryptiondefaultvalue is set to Encrypt-Only and otherwise the attachments can be removed.</param>
        /// <param name="outputFilePath">Optional OutputFilePath to write file to besides setting it at the original FilePath as well.</param>
        public static void SetMsipLabel(string filePath, string id, string tentantId, bool enabled, string outputFilePath = null)
        {
            // The label is built here and delegates to the MSIPLabel overload, which also handles
            // the optional output copy.
            var label = new MSIPLabel(id, enabled, tentantId);
            SetMsipLabel(filePath, label, outputFilePath);
        }

        internal static void SetMsipLabel(string filePath, MSIPLabel label, string outputFilePath = null)
        {
            // If the optional outputFilePath is supplied, copy the file so it can be set with the right Label and saved to that output as well
            if (outputFilePath != null)
            {
                try
                {                    
                    // The copy overwrites an existing output file. When an output path is given,
                    // only the copy is changed and the file at filePath stays as it was.
                    File.Copy(filePath, outputFilePath, true);
                }
                catch (System.Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex, Common.Types.ELogLevel.Info);
                    // If the copy fails, the error is logged and nothing is labelled at all; the
                    // method does not fall back to the original file.
                    return;
                }
            }

            string filePathToTarget = outputFilePath ?? filePath;

            if (IsWordDocument(filePathToTarget))
            {
                using (WordprocessingDocument wordDocument = WordprocessingDocument.Open(filePathToTarget, true))
                {
                    SetCustomPropertiesInOfficeDocument(wordDocument, label);
                }
            }
            else if (IsPresentation(filePathToTarget))
            {
                using (PresentationDocument presentationDocument = PresentationDocument.Open(filePathToTarget, true))
                {
                    SetCustomPropertiesInOfficeDocument(presentationDocument, label);
                }
            }
            else if (IsSpreadSheet(filePathToTarget))
            {
                using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Open(filePathToTarget, true))
                {
                    SetCustomPropertiesInOfficeDocument(spreadsheetDocument, label);
                }
            }
        }

        #endregion

        #region (Mail) Remove Labels

        /// <summary>
        /// Removes an MSIP label from an Outlook email
        /// </summary>
        /// <param name="mailItem">MailItem instance to remove the label from</param>
        public static void RemoveMsipLabel(MailItem mailItem)
        {
            var property = new MapiProperty
            {
                Value = string.Empty, // Need to provide this already as the part of the label is in this, otherwise it will always set the label, unless toggled off in policy.
                MapiPropertyDefinition = _msip_definition
            };

            // Write the MAPI property to Outlook
            MapiPropertyUtils.SetMapiProperty(mailItem, property);
        }

        #endregion

        #region (File) Remove Labels

        /// <summary>
        /// Removes an MSIP label from a file/document
        /// </summary>
        /// <param name="filePath">The path to the file to remove the MSIP label from</param>
        /// <param name="outputFilePath">Optional OutputFilePath to write file to besides removing it in the original FilePath as well.</param>
        /// <param name="saveChanges">Whether or not to save the changes in the document.</param>
        public static void RemoveMsipLabel(string filePath, string outputFilePath = null, bool saveChanges = true)
        {
            // If the optional outputFilePath is supplied, copy the file so it can be set with the right Label and saved to that output as well
            if (outputFilePath != null)
            {
                try
                {
                    File.Copy(filePath, outputFilePath, true);
                }
                catch (System.Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex, Common.Types.ELogLevel.Info);
                    // Same as for setting: a failed copy is logged and neither file is changed.
                    return;
                }
            }

            string filePathToTarget = outputFilePath ?? filePath;

            if (IsWordDocument(filePathToTarget))
            {
                using (WordprocessingDocument wordDocument = WordprocessingDocument.Open(filePathToTarget, true))
                {
                    RemoveMsipCustomPropertiesFromOpenXMLDocument(wordDocument, saveChanges);
                }
            }
            else if (IsPresentation(filePathToTarget))
            {
                using (PresentationDocument presentationDocument = PresentationDocument.Open(filePathToTarget, true))
                {
                    RemoveMsipCustomPropertiesFromOpenXMLDocument(presentationDocument, saveChanges);
                }
            }
            else if (IsSpreadSheet(filePathToTarget))
            {
                using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Open(filePathToTarget, true))
                {
                    RemoveMsipCustomPropertiesFromOpenXMLDocument(spreadsheetDocument, saveChanges);
                }
            }
        }
        #endregion

        #region private members


        /// <summary>
        /// Gets the MSIP label for a certain mailitem from a MapiProperty
        /// </summary>
        /// <param name="mailItem">The mailitem from which we want the info</param>
        /// <returns>MSIP MapiProperty</returns>
        private static MapiProperty GetMsipMapiProperty(MailItem mailItem)
        {
            return MapiPropertyUtils.GetMapiProperty(mailItem, _msip_definition);
        }

        // GetMsipLabel
        private static MSIPLabel GetMsipLabel(List<Tuple<string, string>> propertiesToParse)
        {
            // Null or empty input means the document has no MSIP properties, so callers get null
            // instead of a label with empty fields.
            if (null == propertiesToParse || propertiesToParse.Count == 0)
                return null;

            string id = string.Empty;

            bool enabled = false;
            string tentantId = string.Empty;

            foreach (var item in propertiesToParse)
            {
                // Get the ID from the item name itself
                id = GetMsipLabelId(item.Item1);

                // Check if the property is "Enabled"
                if (EqualsMsipEnabledProperty(item.Item1))
                {
                    // true.ToString() is "True"; the compare ignores case, so "true" and "TRUE"
                    // count as enabled as well. Any other value, including a missing one, leaves
                    // the label disabled.
                    enabled = string.Equals(item.Item2, true.ToString(), StringComparison.OrdinalIgnoreCase);
                }
                else if (EqualsMsipTenantIdProperty(item.Item1))
                {
                    tentantId = item.Item2;
                }
            }

            return new MSIPLabel(id, enabled, tentantId);
        }

        private static string GetMsipLabelId(string propertyName)
        {
            // Get the ID from the item name itself
            int indexStartId = ("MSIP_Label".Length + 1);
            int indexStopId = propertyName.IndexOf("_", indexStartId);

            // The id is cut out of the property name between index 11 ("MSIP_Label".Length + 1,
            // skipping the separator) and the next underscore, so "MSIP_Label_abc_Enabled" gives
            // "abc". Names need a further underscore after the id, or Substring gets a negative
            // length and throws.
            return propertyName.Substring(indexStartId, indexStopId - indexStartId);
        }

        private static bool EqualsMsipEnabledProperty(string propertyName)
        {
            return propertyName.EndsWith("Enabled");
        }

        private static bool EqualsMsipTenantIdProperty(string propertyName)
        {
            return propertyName.EndsWith("SiteId");
        }

        private static CustomDocumentProperty GetCustomOpenXmlTextProperty(string propertyName, string propertyValue)
        {
            return GetCustomOpenXmlProperty(propertyName, propertyValue, Models.CustomDocumentPropertyType.Text);
        }

        private static CustomDocumentProperty GetCustomOpenXmlProperty(string propertyName, object propertyValue, CustomDocumentPropertyType propertyType)
        {
            CustomDocumentProperty property = new CustomDocumentProperty();

            bool found = false;
            switch (propertyType)
            {
                case CustomDocumentPropertyType.DateTime:
                    if (propertyValue is DateTime)
                    {
                        // The "s" format gives a sortable date and time; the "Z" is added as text
                        // and the value is not converted to UTC first.
                        property.VTFileTime = new VTFileTime(string.Format("{0:s}Z", Convert.ToDateTime(propertyValue)));
                        found = true;
                    }
                    break;

                case CustomDocumentPropertyType.NumberInteger:
                    if (propertyValue is int)
                    {
                        property.VTInt32 = new VTInt32(propertyValue.ToString());
                        found = true;
                    }
                    break;

                case CustomDocumentPropertyType.NumberDouble:
                    if (propertyValue is double)
                    {
                        property.VTFloat = new VTFloat(propertyValue.ToString());
                        found = true;
                    }
                    break;

                case CustomDocumentPropertyType.Text:
                    // Text accepts any value through ToString, so this branch never throws. The
                    // other types need a boxed value of exactly that type, otherwise found stays
                    // false.
                    property.VTLPWSTR = new VTLPWSTR(propertyValue.ToString());
                    found = true;
                    break;

                case CustomDocumentPropertyType.YesNo:
                    if (propertyValue is bool)
                    {
                        // Lower case gives "true" or "false"; bool.ToString alone would give
                        // "True" or "False".
                        property.VTBool = new VTBool(Convert.ToBoolean(propertyValue).ToString().ToLower());
                        found = true;
                    }
                    break;
            }

            if (!found)
            {
                // A value that does not fit the requested type throws instead of writing an empty
                // property.
                throw new InvalidDataException("propertyValue");
            }

            // Every custom property needs this format id; it is the same for all user-defined
            // properties, not per label.
            property.FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";
            property.Name = propertyName;

            // Return the property
            return property;
        }

        private static bool IsWordDocument(string fileName)
        {
            var f = new List<string>() { "docx" };
            // The check is case-sensitive and has no dot, so "FILE.DOCX" is not matched. Files
            // that match none of the three checks are skipped, and reading them returns null.
            return f.Any(x => fileName.EndsWith(x));
        }

        private static bool IsPresentation(string fileName)
        {
            var f = new List<string>() { "pptx" };
            return f.Any(x => fileName.EndsWith(x));
        }

        private static bool IsSpreadSheet(string fileName)
        {
            var f = new List<string>() { "xlsx" };
            return f.Any(x => fileName.EndsWith(x));
        }

        private static List<CustomDocumentProperty> GetCustomOpenXmlDocumentProperties(MSIPLabel label)
        {
            return new List<CustomDocumentProperty>()
            {
                GetCustomOpenXmlTextProperty(label.EnabledPropertyKey, label.EnabledPropertyValue),
                GetCustomOpenXmlTextProperty(label.TenantIdPropertyKey, label.TenantId),
                GetCustomOpenXmlTextProperty(label.DatePropertyKey, label.DateNowPropertyValue)
            };
        }

        private static void SetCustomPropertiesInOfficeDocument(object openXMLfile, MSIPLabel label)
        {
            if (null == label)
                return;

            // Remove existing custom MSIP props first
            RemoveMsipCustomPropertiesFromOpenXMLDocument(openXMLfile, false);

            SetCustomPropertiesInOfficeDocument(openXMLfile, GetCustomOpenXmlDocumentProperties(label));
        }

        private static void SetCustomPropertiesInOfficeDocument(dynamic openXMLfile, List<CustomDocumentProperty> properties)
        {
            // An empty list leaves the document untouched, without creating a properties part.
            if (null == properties || properties.Count <= 0)
                return;

            // Handle Custom Properties
            if (openXMLfile.CustomFilePropertiesPart == null)
            {
                // A document without a custom properties part gets one with an empty Properties
                // root, so the code below always has a collection to append to.
                openXMLfile.AddCustomFilePropertiesPart();
                openXMLfile.CustomFilePropertiesPart.Properties = new DocumentFormat.OpenXml.CustomProperties.Properties();
            }

            // Get existing props
            DocumentFormat.OpenXml.CustomProperties.Properties effectiveProperties = openXMLfile.CustomFilePropertiesPart.Properties;

            // Check if any props exist
            if (effectiveProperties != null)
            {

                // Set the properties
                foreach (var property in properties.Cast<CustomDocumentProperty>())
                {

                    // Removes any property with the same name, compared without case, so appending
                    // never leaves two properties with one name.
                    RemoveOpenXmlPropertiesIfMatch(effectiveProperties, property.Name, true);

                    effectiveProperties.AppendChild(property);
                }

                // Fix the property IDs, because DocumentFormat.OpenXml doesn't implement it?!?
                int propertyId = 2; // starts at 2, don't know why...
                foreach (var property in effectiveProperties.Cast<CustomDocumentProperty>())
                {
                    property.PropertyId = propertyId++;
                }

                // Save
                effectiveProperties.Save();
            }
        }

        // Removes the custom MSIP props from an OpenXml file. By default contained Word, PPT and Excel documents are supported.
        // This can be extended by changing the OpenXMLfile type.
        private static void RemoveMsipCustomPropertiesFromOpenXMLDocument(dynamic openXMLfile, bool saveChanges = false)
        {
            // Check if properties exist in the first place
            if (openXMLfile.CustomFilePropertiesPart == null)
            {
                // Nothing to remove, and no part is created just for this.
                return;
            }

            // Get existing Custom Props 
            DocumentFormat.OpenXml.CustomProperties.Properties existingProperties = openXMLfile.CustomFilePropertiesPart.Properties;

            // Partial match: every property whose name contains "MSIP_Label" anywhere is removed,
            // not only those that start with it.
            RemoveOpenXmlPropertiesIfMatch(existingProperties, "MSIP_Label", false, saveChanges);
        }

        private static void RemoveOpenXmlPropertiesIfMatch(DocumentFormat.OpenXml.CustomProperties.Properties properties, string textToMatch, bool fullmatch = false, bool saveChanges = false)
        {
            // Remove existing MSIP props
            if (properties != null)
            {
                bool removeFlag = false;
                // ToList takes a snapshot first, because removing children from the live
                // Properties collection while it is being enumerated would break the loop.
                foreach (CustomDocumentProperty property in properties.Cast<CustomDocumentProperty>().ToList())
                {
                    if (RemoveOpenXmlPropertyIfMatch(property, textToMatch, fullmatch))
                    {
                        removeFlag = true;
                    }
                }

                // Only save when there are changes
                if (removeFlag && saveChanges)
                {
                    // Fix the property IDs, because DocumentFormat.OpenXml doesn't implement it?!?
                    int propertyId = 2; // starts at 2, don't know why...
                    foreach (var property in properties.Cast<CustomDocumentProperty>())
                    {
                        property.PropertyId = propertyId++;
                    }

                    properties.Save();
                }
            }
        }

        private static bool RemoveOpenXmlPropertyIfMatch(CustomDocumentProperty prop, string textToMatch, bool fullmatch = false)
        {
            bool removed = false;
            try
            {
                // Full matches ignore case, partial matches are case-sensitive. A property with no
                // Name throws here; the exception is logged and that property is kept.
                if ((fullmatch && prop.Name.Value.Equals(textToMatch, StringComparison.OrdinalIgnoreCase)) ||
                    (!fullmatch && prop.Name.Value.Contains(textToMatch)))
                {
                    prop.Remove();
                    removed = true;
                }
            }
            catch (System.Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, Common.Types.ELogLevel.Info);
            }

            return removed;
        }

        #endregion
    }
}
