/*
 * Builds and reads back the small HTML page that stands in for an attachment, linking to the file
 * on the server and carrying version, message ID, file ID and file name in meta tags.
 * CreateFileReplacement fills the properties, and ToString renders them into the template. The
 * string constructor parses such a page back with regexes, after which IsValid tells whether it
 * carried the expected version.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;

namespace Melvimex.Internal.Models
{
    public class MelvimexFileReplacement
    {
        #region Fields

        /// <summary>
        /// Format slots: {0} is the encoded file name, {1} the file ID, which also goes into the
        /// download link, {2} the message ID and {3} the version.
        /// </summary>
        private const string _html = "<!DOCTYPE html><html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"><meta name=\"melvimex_version_id\" content=\"{3}\"><meta name=\"melvimex_msg_id\" content=\"{2}\"><meta name=\"melvimex_file_id\" content=\"{1}\"><meta name=\"melvimex_file_name\" content=\"{0}\"><title>Melvimex secure attachment: {0}</title></head><body><h1>Melvimex secure attachment</h1><a href=\"https://app.melvimex.com/file/{1}\">Click here to download: {0}</a></body></html>";
        private const string _version = "77036aae-03ba-42b6-be91-c9351b13adea";

        #endregion

        #region Properties

        public string FileName { get; set; }
        public string FileOnServerID { get; set; }

        /// <summary>
        /// The comparison is ordinal, so a version that the case-insensitive regex accepts in a
        /// different letter case from the constant is still invalid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return MelvimexVersion == _version;
            }
        }

        public string MessageOnServerID { get; set; }

        public string MelvimexVersion { get; set; }

        #endregion

        #region Constructors

        public MelvimexFileReplacement()
        {
        }

        public MelvimexFileReplacement(string html)
        {
            ParseHTML(html);
        }

        #endregion

        #region Methods

        public static MelvimexFileReplacement CreateFileReplacement(string messageId, string fileId, string fileName)
        {
            return new MelvimexFileReplacement()
            {
                MelvimexVersion = _version,
                MessageOnServerID = messageId,
                FileOnServerID = fileId,
                FileName = fileName
            };
        }

        public override string ToString()
        {
            // EncodeName turns characters not allowed in an XML name, such as spaces or quotes,
            // into _xHHHH_ sequences, so the name cannot end the content attribute early;
            // ParseHTML undoes this with DecodeName.
            return String.Format(_html, XmlConvert.EncodeName(FileName), FileOnServerID,
                MessageOnServerID, MelvimexVersion);
        }

        private void ParseHTML(string html)
        {
            // The version must be shaped like a GUID (8-4-4-4-12 hex, any case). Anything else
            // leaves MelvimexVersion null, so IsValid is false.
            Regex versionRegex = new Regex("<meta name=\"melvimex_version_id\" content=\"([A-F0-9]{8}(?:-[A-F0-9]{4}){3}-[A-F0-9]{12})\">", RegexOptions.IgnoreCase);
            // Each pattern expects the exact attribute order and quoting that ToString writes; a
            // tag that does not match leaves its property unchanged, which is null on a freshly
            // constructed object.
            Regex messageRegex = new Regex("<meta name=\"melvimex_msg_id\" content=\"([^\"]+)\">", RegexOptions.IgnoreCase);
            Regex fileRegex = new Regex("<meta name=\"melvimex_file_id\" content=\"([^\"]+)\">", RegexOptions.IgnoreCase);
            Regex fileNameRegex = new Regex("<meta name=\"melvimex_file_name\" content=\"([^\"]+)\">", RegexOptions.IgnoreCase);

            if (versionRegex.IsMatch(html)) MelvimexVersion = versionRegex.Match(html).Groups[1].ToString();
            if (messageRegex.IsMatch(html)) MessageOnServerID = messageRegex.Match(html).Groups[1].ToString();
            if (fileRegex.IsMatch(html)) FileOnServerID = fileRegex.Match(html).Groups[1].ToString();
            if (fileNameRegex.IsMatch(html)) FileName = XmlConvert.DecodeName(fileNameRegex.Match(html).Groups[1].ToString());
        }

        #endregion
    }
}
