/*
 * Holds the message being shown and its sign documents for binding.
 */
using System.Collections.ObjectModel;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.ViewModel
{
    /// <summary>
    /// The sign documents shown in a received message.
    /// </summary>
    public class MelvimexSignHostedViewModel : NotifyingModel
    {
        private IMessageViewModel _message;

        public IMessageViewModel Message
        {
            get => _message;
            set => SetField(ref _message, value);
        }

        /// <summary>
        /// Getter-only, so the collection is filled in place, and its CollectionChanged events, not
        /// PropertyChanged, tell views of changes.
        /// </summary>
        public ObservableCollection<DocumentViewModel> Documents { get; } = new ObservableCollection<DocumentViewModel>();
    }
}
