using System;

using System.Windows.Threading;

using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Utils;

namespace Melvimex.Internal.WPF.Wrappers
{

    /// <inheritdoc/>
    public class MelvimexFileWrapper : WrapperBase<MelvimexFile>
    {

        /// <summary>
        /// Occurs when the progress of the upload/download of a safe file has changed.
        /// Is used to update the user interface
        /// </summary>
        public Action OnProgressChanged;

        public EFileType FileType => Utils.Utils.GetFileType(Item?.Identifier.Name);

        /// <summary>
        /// True only when the item exists, is secured, its message is sent with Melvimex and the
        /// file status is OnServer. A null item gives false.
        /// </summary>
        public bool FullySecured => Item != null && Item.Secured && Item.Message.SendWithMelvimex && Item.Status == EFileStatus.OnServer;

        public double UploadProgress => Item?.UploadProgress ?? 0;

        public long UploadSpeed => (long)(Item?.UpLoadSpeed ?? 0);


        /// <inheritdoc/>
        public MelvimexFileWrapper(Dispatcher dispatcher) : base(dispatcher) { }
        /// <inheritdoc/>
        public MelvimexFileWrapper(IMelvimexFile file, Dispatcher dispatcher) : base(file as MelvimexFile, dispatcher) { }

        /// <inheritdoc/>
        protected override void Item_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e)
        {
            // Every item change re-raises FullySecured. Progress and speed are raised separately
            // by the upload handler below.
            OnPropertyChanged(nameof(FullySecured));
        }

        /// <inheritdoc/>
        protected override void ItemChanged(MelvimexFile oldItem, MelvimexFile newItem)
        {
            base.ItemChanged(oldItem, newItem);

            // remove handlers from the previous item; if there was a previous item
            if (oldItem != null)
            {
                // Detaching from the replaced file stops its progress events from updating this
                // wrapper.
                oldItem.OnUploadProgressChangedWeak -= MelvimexFileWrapper_OnUploadProgressChanged;
            }

            // add handler to the new item; if there is a new item
            if (newItem != null)
            {
                newItem.OnUploadProgressChangedWeak += MelvimexFileWrapper_OnUploadProgressChanged;
            }
        }

        private void MelvimexFileWrapper_OnUploadProgressChanged(object sender, UploadProgressEventArgs e)
        {
            // The plain callback runs before the binding notifications.
            OnProgressChanged?.Invoke();
            OnPropertyChanged(nameof(UploadProgress));
            OnPropertyChanged(nameof(UploadSpeed));
        }
    }
}
