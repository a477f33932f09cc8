/*
 * Converts a communication-layer document into the local document model, copying its uuid,
 * original and signed ids, name and status.
 */
using Melvimex.Communication.Sign.Models;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Factory.Contracts;

namespace Melvimex.Sign.Document.Factory
{
    public class DocumentFactory : IDocumentFactory
    {
        public Model.Document Make(Communication.Sign.Models.Document documentDto)
        {
            // A null DTO or a null uuid raises DocumentInvalidException; an empty uuid is not null
            // and still passes.
            if (documentDto?.Uuid != null)
            {
                return new Model.Document
                {
                    Uuid = documentDto.Uuid,
                    OriginalId = documentDto.OriginalDocumentId,
                    SignedId = documentDto.SignedDocumentId,
                    Name = documentDto.Name,
                    DocumentStatus = documentDto.Status
                };
            }
            throw new DocumentInvalidException("Document Id is invalid");

        }
    }
}
