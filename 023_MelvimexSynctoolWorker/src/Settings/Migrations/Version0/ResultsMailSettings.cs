/*
 * Version0 mail settings for sending results over SMTP, using the same element names as the mail
 * fields of the current ReportingSettings. PWUncrypted is a computed view of the password.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Settings.Migrations.Version0
{
    [Serializable]
    public class ResultsMailSettings
    {
        [XmlElement(ElementName = "FromAddress")]
        public string FromAddress { get; set; }

        [XmlElement(ElementName = "MailOnErrorsOnly")]
        public bool MailOnErrorsOnly { get; set; }

        [XmlElement(ElementName = "MailOnSilentOnly")]
        public bool MailOnSilentOnly { get; set; }

        [XmlElement(ElementName = "Password")]
        public string Password {get; set; }

        /// <summary>
        /// Not stored. Reading tries to decrypt Password and falls back to the raw text if
        /// decryption throws.
        /// </summary>
        [XmlIgnore]
        [DefaultValue(null)]
        public string PWUncrypted
        {
            get
            {
                try
                {
                    return EncryptionUtils.Decrypt(Password);
                }
                catch (Exception)
                {
                    return Password;
                }
            }
            set
            {
                // Stores the value as given, with no encryption step; reading it back goes through
                // Decrypt and its fallback.
                Password = value;
            }
        }

        [XmlElement(ElementName = "SendMail")]
        public bool SendMail { get; set; }

        [XmlElement(ElementName = "SmtpPort")]
        public int SmtpPort { get; set; }

        [XmlElement(ElementName = "SmtpRelayHost")]
        public string SmtpRelayHost { get; set; }

        [XmlElement(ElementName = "ToAddresses")]
        public string ToAddresses { get; set; }

        [XmlElement(ElementName = "UserName")]
        public string UserName { get; set; }

        [XmlElement(ElementName = "UseTls")]
        public bool UseTls { get; set; }
    }
}
