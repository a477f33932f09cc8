/*
 * Builds and reads back an HTML page that stands in for an attachment held on a server, carrying
 * the file name, the server file ID, the message ID and a version marker in meta tags, plus a
 * download link. ToString fills the template, and the HTML constructor recovers the values with
 * regular expressions. IsValid holds only when the parsed or assigned version equals the fixed
 * marker, so CreateFileReplacement sets that marker to make its output read back as valid.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;

namespace Melvimex.Internal.Models
{
	public class MelvimexFileReplacement
	{
		/// <summary>
		/// Placeholders: {0} encoded file name (meta tag, title and link text), {1} file ID (meta
		/// tag and link), {2} message ID, {3} version.
		/// </summary>
		private const string _html = @"<!DOCTYPE html><html><head><meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8""><meta name=""melvimex_version_id"" content=""{3}""><meta name=""melvimex_msg_id"" content=""{2}""><meta name=""melvimex_file_id"" content=""{1}""><meta name=""melvimex_file_name"" content=""{0}""><title>Melvimex secure attachment: {0}</title></head><body><h1>Melvimex secure attachment</h1><a href=""https://app.securemail.example/file/{1}"">Click here to download: {0}</a></body></html>";
		/// <summary>
		/// Fixed marker written into every page and compared against in IsValid.
		/// </summary>
		private const string _version = "77036aae-03ba-42b6-be91-c9351b13adea";

		public string FileName { get; set; }
		public string FileOnServerID { get; set; }
		public bool IsValid => MelvimexVersion == _version;
		public string MessageOnServerID { get; set; }
		public string MelvimexVersion { get; set; }

		public MelvimexFileReplacement()
		{ }

		public MelvimexFileReplacement(string html)
		{
			ParseHTML(html);
		}

		public static MelvimexFileReplacement CreateFileReplacement(string messageId, string fileId, string fileName)
		{
			return new MelvimexFileReplacement
			{
				MelvimexVersion = _version,
				MessageOnServerID = messageId,
				FileOnServerID = fileId,
				FileName = fileName
			};
		}

		public override string ToString()
		{
			// EncodeName turns characters that are not valid in an XML name into _xHHHH_ escapes,
			// so a space becomes _x0020_; the two IDs are inserted unescaped.
			return string.Format(_html, XmlConvert.EncodeName(FileName), FileOnServerID, MessageOnServerID, MelvimexVersion);
		}

		private void ParseHTML(string html)
		{
			// The version must be GUID-shaped hex, in either case. The other three patterns accept
			// any non-empty run without a double quote. Each tag must appear exactly as the
			// template writes it, with name before content and a plain ">" close.
			var _regex_melvimex_version_id = new Regex("<meta name=\"melvimex_version_id\" content=\"([A-F0-9]{8}(?:-[A-F0-9]{4}){3}-[A-F0-9]{12})\">", RegexOptions.IgnoreCase);
			var _regex_melvimex_msg_id = new Regex("<meta name=\"melvimex_msg_id\" content=\"([^\"]+)\">", RegexOptions.IgnoreCase);
			var _regex_melvimex_file_id = new Regex("<meta name=\"melvimex_file_id\" content=\"([^\"]+)\">", RegexOptions.IgnoreCase);
			var _regex_melvimex_file_name = new Regex("<meta name=\"melvimex_file_name\" content=\"([^\"]+)\">", RegexOptions.IgnoreCase);

			// A missing tag leaves its property null, so a page with no version tag gives IsValid
			// false.
			if (_regex_melvimex_version_id.IsMatch(html))
				MelvimexVersion = _regex_melvimex_version_id.Match(html).Groups[1].ToString();
			if (_regex_melvimex_msg_id.IsMatch(html))
				MessageOnServerID = _regex_melvimex_msg_id.Match(html).Groups[1].ToString();
			if (_regex_melvimex_file_id.IsMatch(html))
				FileOnServerID = _regex_melvimex_file_id.Match(html).Groups[1].ToString();
			// DecodeName reverses the escaping applied in ToString.
			if (_regex_melvimex_file_name.IsMatch(html))
				FileName = XmlConvert.DecodeName(_regex_melvimex_file_name.Match(html).Groups[1].ToString());
		}
	}
}
