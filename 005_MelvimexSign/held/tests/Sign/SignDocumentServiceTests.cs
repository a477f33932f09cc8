// Held back: in a trial merge of main + api017 these calls did not reach the listener (the test waits); check before moving into tests/.
using System.IO;
using File = Melvimex.Sign.Document.Model.File;
using Document = Melvimex.Sign.Document.Model.Document;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Communication.Sign.Models;
using Melvimex.Sign.Document.Controller;
using Melvimex.Sign.Document.Factory;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Document.Service;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Tests.Core;
using Xunit;

namespace Melvimex.Tests.Sign
{
    /// <summary>
    /// Sign documents (part 005) through their controllers and services against a listener on localhost.
    /// </summary>
    public class SignDocumentServiceTests
    {
        private static File PdfFile() => new File(new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4 test")), "contract.pdf");

        [Fact]
        public async Task Upload_keeps_the_server_document_and_marks_the_file_ready()
        {
            using var backend = new TestBackend();
            var documentViewModel = new DocumentViewModel();
            var answered = backend.Answer(HttpStatusCode.OK, "{\"documentDto\":{\"uuid\":\"doc-1\",\"name\":\"contract.pdf\",\"status\":\"draft\"}}");

            await new UploadController(new DocumentUploadService(backend, new DocumentFactory()), new TestLogger()).Upload(PdfFile(), documentViewModel, null);
            await answered;

            Assert.Equal("POST", backend.Method);
            Assert.Equal("doc-1", documentViewModel.Document.Uuid);
            Assert.Equal("contract.pdf", documentViewModel.File.FileName);
            Assert.True(documentViewModel.File.IsFileReady);
            Assert.False(documentViewModel.File.HasUploadFailed);
        }

        [Fact]
        public async Task Refused_upload_marks_the_file_failed_with_a_message()
        {
            using var backend = new TestBackend();
            var documentViewModel = new DocumentViewModel();
            var answered = backend.Answer(HttpStatusCode.BadRequest, "{\"message\":\"File too large\"}");

            await new UploadController(new DocumentUploadService(backend, new DocumentFactory()), new TestLogger()).Upload(PdfFile(), documentViewModel, null);
            await answered;

            Assert.Null(documentViewModel.Document);
            Assert.True(documentViewModel.File.HasUploadFailed);
            Assert.False(documentViewModel.File.IsFileReady);
            Assert.False(string.IsNullOrEmpty(documentViewModel.File.UploadError));
        }

        [Fact]
        public async Task Prepare_sends_the_signers_and_takes_the_new_status()
        {
            using var backend = new TestBackend();
            var documentViewModel = new DocumentViewModel { Document = new Document { Uuid = "doc-1", DocumentStatus = EDocumentStatus.Draft } };
            documentViewModel.Recipients.Add(new RecipientViewModel { Email = "signer@example.com", Type = RecipientType.Signer, SigningOrder = 1 });
            documentViewModel.Recipients.Add(new RecipientViewModel { Email = "reviewer@example.com", Type = RecipientType.Reviewer, SigningOrder = 2 });
            var answered = backend.Answer(HttpStatusCode.OK, "{\"documentDto\":{\"uuid\":\"doc-1\",\"name\":\"contract.pdf\",\"status\":\"prepared\"}}");

            await new PrepareController(new DocumentPreparationService(backend), new TestLogger()).Prepare(documentViewModel, null);
            await answered;

            Assert.Contains("signer@example.com", backend.Body);
            Assert.Contains("doc-1", backend.Path);
            Assert.Equal(EDocumentStatus.Prepared, documentViewModel.Document.DocumentStatus);
        }

        [Fact]
        public async Task Delete_removes_the_document_on_the_server()
        {
            using var backend = new TestBackend();
            var answered = backend.Answer(HttpStatusCode.OK, "{}");

            await new DeleteController(new DocumentRemovalService(backend), new TestLogger()).Delete(new Document { Uuid = "doc-9" }, null);
            await answered;

            Assert.Equal("DELETE", backend.Method);
            Assert.Contains("doc-9", backend.Path);
        }
    }
}
