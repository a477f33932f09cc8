/*
 * Local document model holding ids, name and status. Only DocumentStatus goes through the base
 * class's SetField; the other properties are plain auto-properties.
 */
using Melvimex.Communication.Sign.Models;
using Melvimex.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Model
{
    public class Document : NotifyingModel
    {
        private EDocumentStatus _documentStatus;

        public string Uuid { get; set; }

        public string OriginalId { get; set; }

        public string SignedId { get; set; }

        public string Name { get; set; }

        public EDocumentStatus DocumentStatus
        {
            get => _documentStatus;
            set => SetField(ref _documentStatus, value);
        }
    }
}
