/*
 * Packs the identifiers of a message's sign documents into a JSON attachment. Build collects the
 * Uuid of each document view model into an AttachmentDTO and serializes it with Json.NET. It wraps
 * the UTF-8 bytes in a memory stream and passes that stream, with the shared attachment name and
 * MIME type, to the core attachment builder. SignAttachmentReader reads the same shape back.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Melvimex.Core.Message.Builder.Contracts;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Sign.Message.Builder.Contracts;
using Melvimex.Sign.Message.DTO;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Sign.Properties;

namespace Melvimex.Sign.Message.Builder
{
    public class SignAttachmentBuilder : ISignAttachmentBuilder
    {
        private readonly IAttachmentBuilder _attachmentBuilder;

        public SignAttachmentBuilder(IAttachmentBuilder attachmentBuilder)
        {
            _attachmentBuilder = attachmentBuilder;
        }

        public IAttachment Build(IEnumerable<DocumentViewModel> documents)
        {
            var dto = new AttachmentDTO();
            // View models without a Document are skipped because they have no Uuid to record. An
            // empty input gives an attachment whose JSON is {"documents":[]}.
            documents
                .Where(d => d.Document != null)
                .Select(d => new DocumentDTO(d.Document.Uuid))
                .Map(dto.Documents.Add);

            var json = JsonConvert.SerializeObject(dto);
            // The stream is handed to the attachment builder and is not disposed here.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));

            var attachment = _attachmentBuilder.Build(
                stream,
                SharedPropertyProvider.AttachmentName,
                SharedPropertyProvider.AttachmentMimeType
            );

            return attachment;
        }
    }
}
