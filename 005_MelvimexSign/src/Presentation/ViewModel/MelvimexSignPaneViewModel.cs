using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Melvimex.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.ViewModel
{
    /// <summary>
    /// The Sign pane of a draft: its documents, of which those with a server document count as
    /// uploaded.
    /// </summary>
    public class MelvimexSignPaneViewModel : NotifyingModel
    {
        public ObservableCollection<DocumentViewModel> Documents { get; } = new ObservableCollection<DocumentViewModel>();

        public IEnumerable<Document.Model.Document> UploadedDocuments => Documents.Where(d => d.Document != null).Select(d => d.Document).ToList();

        public bool HasUploadedDocuments => Documents.Any(d => d.Document != null);

        /// <summary>
        /// Tells the bound views that the uploaded documents may have changed.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(nameof(UploadedDocuments));
            OnPropertyChanged(nameof(HasUploadedDocuments));
        }
    }
}
