using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Melvimex.Internal.Utils
{
    /// <summary>
    /// Prints a message's HTML or saves it as a PDF. No HTML renderer is available, so the PDF (PDFsharp) holds
    /// the message's text (tags dropped, entities decoded) in plain lines of Arial, page after page.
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
            using var document = new PdfDocument();
            var font = new XFont("Arial", 10);
            XGraphics graphics = null;
            var lineCount = 0;
            foreach (var paragraph in HtmlToText(html).Split('\n'))
            {
                var rest = paragraph.TrimEnd();
                do
                {
                    if (lineCount % LinesPerPage == 0)
                    {
                        graphics?.Dispose();
                        graphics = XGraphics.FromPdfPage(document.AddPage());
                    }

                    var take = Math.Min(CharsPerLine, rest.Length);
                    graphics.DrawString(rest.Substring(0, take).Replace("\t", "    "), font, XBrushes.Black, 40, 40 + 12 * (lineCount % LinesPerPage));
                    rest = rest.Substring(take);
                    lineCount++;
                }
                while (rest.Length > 0);
            }

            graphics?.Dispose();
            document.Save(path);
        }

        private static string HtmlToText(string html)
        {
            var text = Regex.Replace(html ?? string.Empty, @"<(script|style)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/tr|/h\d|/li)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            text = WebUtility.HtmlDecode(text).Replace("\r", string.Empty);
            return Regex.Replace(text, "\n{3,}", "\n\n").Trim();
        }
    }
}
