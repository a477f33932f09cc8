/*
 * Holds one document's state for binding: the server document, its file and its recipients. Each
 * setter raises PropertyChanged through NotifyingModel.SetField. Signers and Reviewers are
 * filtered views of Recipients, and IsPrepared is derived from the server document's status.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Melvimex.Communication.Sign.Models;
using Melvimex.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.ViewModel
{
    /// <summary>
    /// A document of the Sign pane or of a received message: the server document once uploaded, its
    /// file and its recipients.
    /// </summary>
    public class DocumentViewModel : NotifyingModel
    {
        private Document.Model.Document _document;
        private FileViewModel _file = new FileViewModel();
        private ObservableCollection<RecipientViewModel> _recipients = new ObservableCollection<RecipientViewModel>();
        private bool _isSigningOrderEnabled;

        public Document.Model.Document Document
        {
            get => _document;
            set
            {
                // SetField returns true only on a real change. IsPrepared is raised alongside it
                // because its value depends on Document, and without this bound views would keep
                // the old prepared state.
                if (SetField(ref _document, value))
                {
                    OnPropertyChanged(nameof(IsPrepared));
                }
            }
        }

        public FileViewModel File
        {
            get => _file;
            set => SetField(ref _file, value);
        }

        public ObservableCollection<RecipientViewModel> Recipients
        {
            get => _recipients;
            // Replacing the collection raises Recipients but not Signers or Reviewers.
            set => SetField(ref _recipients, value);
        }

        /// <summary>
        /// The filter runs anew on each enumeration, so it reflects later additions to or removals
        /// from Recipients.
        /// </summary>
        public IEnumerable<RecipientViewModel> Signers => Recipients.Where(r => r.Type == RecipientType.Signer);

        public IEnumerable<RecipientViewModel> Reviewers => Recipients.Where(r => r.Type == RecipientType.Reviewer);

        public bool IsSigningOrderEnabled
        {
            get => _isSigningOrderEnabled;
            set => SetField(ref _isSigningOrderEnabled, value);
        }

        /// <summary>
        /// A null Document makes the lifted comparison false, so a document not yet uploaded is
        /// never prepared.
        /// </summary>
        public bool IsPrepared => Document?.DocumentStatus == EDocumentStatus.Prepared;
    }
}
