/*
 * Configures reporting after a run. It covers file report and summary locations, mail delivery
 * over SMTP, Windows event reporting, and which event ids to report. EventsToReport is the working
 * set and is not stored; EventsToReportXml is the array that the XML file reads and writes, and it
 * converts between the two.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    [System.Serializable()]
    public class ReportingSettings
    {
        [XmlElement(ElementName = "FileReport")]
        public bool FileReport { get; set; }

        [DefaultValue(null)]
        [XmlElement(ElementName = "FileReportLocation")]
        public string FileReportLocation { get; set; }

        [TemplateRemove]
        [XmlElement(ElementName = "FromAddress")]
        public string FromAddress { get; set; }

        [XmlElement(ElementName = "MailOnErrorsOnly")]
        public bool MailOnErrorsOnly { get; set; }

        [XmlElement(ElementName = "MailOnSilentOnly")]
        public bool MailOnSilentOnly { get; set; }

        [XmlElement(ElementName = "Password")]
        [TemplateRemove]
        [Encryptable]
        public string Password { get; set; }

        [XmlElement(ElementName = "SendMail")]
        public bool SendMail { get; set; }

        [XmlElement(ElementName = "SmtpPort")]
        public int SmtpPort { get; set; }

        [TemplateRemove]
        [XmlElement(ElementName = "SmtpRelayHost")]
        public string SmtpRelayHost { get; set; }

        /// <summary>
        /// Stored under the element name SummaryLocation rather than the property name.
        /// </summary>
        [DefaultValue(null)]
        [XmlElement(ElementName = "SummaryLocation")]
        public string SummaryFileLocation { get; set; }

        [TemplateRemove]
        [XmlElement(ElementName = "ToAddresses")]
        public string ToAddresses { get; set; }

        [TemplateRemove]
        [XmlElement(ElementName = "UserName")]
        public string UserName { get; set; }

        [XmlElement(ElementName = "UseTls")]
        public bool UseTls { get; set; }

        [XmlElement(ElementName ="WindowsEventsReport")]
        public bool WindowsEventsReport { get; set; }

        /// <summary>
        /// Starts true, unlike the other report switches, which start false.
        /// </summary>
        [XmlElement(ElementName = "SummaryReport")]
        public bool SummaryReport { get; set; } = true;

        /// <summary>
        /// Six SCIM update events. Each instance copies this set, so changing one instance's
        /// EventsToReport leaves the defaults alone.
        /// </summary>
        internal static HashSet<EEventId> _defaultEvents = new HashSet<EEventId>()
        {
            EEventId.SCIMUpdateDeleted,
            EEventId.SCIMUpdateSuccess,
            EEventId.SCIMUpdateBadRequestError,
            EEventId.SCIMUpdateForbiddenError,
            EEventId.SCIMUpdateHttpError,
            EEventId.SCIMUpdateProcessingError
        };

        [XmlIgnore]
        public HashSet<EEventId> EventsToReport { get; set; } = new HashSet<EEventId>(_defaultEvents);

        /// <summary>
        /// Stored form of EventsToReport. Loading replaces the set instead of adding to the defaults.
        /// </summary>
        [Browsable(false)]
        [XmlArray(ElementName = "EventsToReport")]
        [XmlArrayItem(ElementName = "EEventId")]
        public EEventId[] EventsToReportXml
        {
            // Copies the set into a new array. A null set yields null, so no element is written.
            get
            {
                if (EventsToReport == null)
                    return null;
                var items = new EEventId[EventsToReport.Count];
                EventsToReport.CopyTo(items);
                return items;
            }
            // A null value gives an empty set rather than a null one. When the file has no
            // EventsToReport element the setter is not called, so the six defaults remain.
            set { EventsToReport = new HashSet<EEventId>(value ?? new EEventId[0]); }
        }
    }
}
