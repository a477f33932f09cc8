/*
 * Exposes a file model to WPF bindings: its file type, a secured flag, and upload progress and
 * speed, each with a fallback when no item is set. When the wrapped item changes, the
 * upload-progress subscription moves from the old item to the new one. Each progress event first
 * invokes the OnProgressChanged callback and then raises change notifications for UploadProgress
 * and UploadSpeed. Any other property change on the item only re-announces FullySecured.
 */
namespace Melvimex.Internal.WPF.Wrappers;

using System;
using System.Windows.Threading;
using Melvimex.Common.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Utils;
using Melvimex.Messages;

#pragma warning disable CA1001
public class MelvimexFileWrapper : WrapperBase<MelvimexFile>
#pragma warning restore CA1001
{
    /// <summary>
    /// This is a plain delegate field, not an event, so any code can overwrite or invoke it. It
    /// runs on every upload progress report, before the property notifications.
    /// </summary>
    public Action OnProgressChanged;

    public MelvimexFileWrapper(Dispatcher dispatcher)
        : base(dispatcher)
    {   
    }

    public MelvimexFileWrapper(IMelvimexFile file, Dispatcher dispatcher)
        : base(file as MelvimexFile, dispatcher)
    {   
    }

    public EFileType FileType
    {
        // With no item, a null name is passed to the file-type lookup.
        get { return Utils.GetFileType(Item == null ? null : Item.Identifier.Name); }
    }

    public bool FullySecured
    {
        // The cast assumes the file's message is an IMelvimexDraftMessage and throws
        // InvalidCastException otherwise.
        get => Item != null && Item.Secured && ((IMelvimexDraftMessage)Item.Message).SendWithMelvimex && Item.Status == EFileStatus.OnServer;
    }

    public double UploadProgress
    {
        get
        {
            if (Item != null)
            {
                return Item.UploadProgress;
            }

            return 0.0;
        }
    }

    public long UploadSpeed
    {
        get
        {
            if (Item != null)
            {
                return (long)Item.UpLoadSpeed;
            }

            return 0;
        }
    }

    protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged("FullySecured");
    }

    protected override void ItemChanged(MelvimexFile oldItem, MelvimexFile newItem)
    {
        // The base runs first. Unsubscribing the old item stops a replaced file from still raising
        // progress notifications on this wrapper.
        base.ItemChanged(oldItem, newItem);

        if (oldItem != null)
        {
            oldItem.OnUploadProgressChangedWeak -= MelvimexFileWrapper_OnUploadProgressChanged;
        }

        if (newItem != null)
        {
            newItem.OnUploadProgressChangedWeak += MelvimexFileWrapper_OnUploadProgressChanged;
        }
    }

    /// <summary>
    /// Handles only upload-progress events from the current item; the callback is skipped when
    /// nobody has assigned it.
    /// </summary>
    private void MelvimexFileWrapper_OnUploadProgressChanged(object sender, UploadProgressEventArgs e)
    {
        if (OnProgressChanged != null)
        {
            OnProgressChanged();
        }

        OnPropertyChanged("UploadProgress");
        OnPropertyChanged("UploadSpeed");
    }
}
