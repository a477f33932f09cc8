using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Melvimex.Internal.Utils
{
    /// <summary>
    /// Prints a message's HTML or saves it as a PDF. No HTML renderer is available, so the PDF holds the
    /// message's text (tags dropped, entities decoded) in plain lines of Helvetica, page after page.
    /// </summary>
    public static class PrintAndPdfUtils
    {
        private const int LinesPerPage = 60;
        private const int CharsPerLine = 95;

        /// <summary>
        /// As a PDF: written to the temp folder under fileName and, with openFile, opened in the PDF viewer.
        /// Otherwise the text is sent to the printer the print dialog chooses.
        /// </summary>
        public static Task PrintHtmlAsync(string html, string fileName, bool openFile, bool printAsPdf)
        {
            if (printAsPdf)
            {
                var path = Path.Combine(Path.GetTempPath(), fileName);
                HtmlToPdf(html, path);
                if (openFile)
                {
                    Process.Start(path);
                }
                return Task.CompletedTask;
            }

            var dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                var document = new FlowDocument(new Paragraph(new Run(HtmlToText(html))));
                dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, fileName);
            }
            return Task.CompletedTask;
        }

        public static void HtmlToPdf(string html, string path)
        {
            var lines = new List<string>();
            foreach (var paragraph in HtmlToText(html).Split('\n'))
            {
                var rest = paragraph.TrimEnd();
                do
                {
                    var take = Math.Min(CharsPerLine, rest.Length);
                    lines.Add(rest.Substring(0, take));
                    rest = rest.Substring(take);
                }
                while (rest.Length > 0);
            }

            var pageCount = Math.Max(1, (lines.Count + LinesPerPage - 1) / LinesPerPage);
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                null,
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            };
            var kids = new StringBuilder();
            for (var page = 0; page < pageCount; page++)
            {
                var content = new StringBuilder("BT /F1 10 Tf 12 TL 40 800 Td\n");
                for (var i = page * LinesPerPage; i < Math.Min(lines.Count, (page + 1) * LinesPerPage); i++)
                {
                    content.Append('(').Append(Escape(lines[i])).Append(") Tj T*\n");
                }
                content.Append("ET");
                var pageObject = objects.Count + 1;
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {pageObject + 1} 0 R >>");
                objects.Add($"<< /Length {Encoding.GetEncoding(1252).GetByteCount(content.ToString())} >>\nstream\n{content}\nendstream");
                kids.Append($"{pageObject} 0 R ");
            }
            objects[1] = $"<< /Type /Pages /Kids [{kids.ToString().TrimEnd()}] /Count {pageCount} >>";

            var encoding = Encoding.GetEncoding(1252);
            using var stream = new MemoryStream();
            void Write(string text) { var bytes = encoding.GetBytes(text); stream.Write(bytes, 0, bytes.Length); }
            Write("%PDF-1.4\n");
            var offsets = new List<long>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(stream.Position);
                Write($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = stream.Position;
            Write($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                Write($"{offset:D10} 00000 n \n");
            }
            Write($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            File.WriteAllBytes(path, stream.ToArray());
        }

        private static string HtmlToText(string html)
        {
            var text = Regex.Replace(html ?? string.Empty, @"<(script|style)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/tr|/h\d|/li)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            text = WebUtility.HtmlDecode(text).Replace("\r", string.Empty);
            return Regex.Replace(text, "\n{3,}", "\n\n").Trim();
        }

        private static string Escape(string line) =>
            line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\t", "    ");
    }
}
