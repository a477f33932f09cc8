/*
 * Contract for a file attached to a message. It exposes the file's identifier, size, status,
 * upload progress and speed, along with actions to delete it, open it, remove it from the message
 * or restart its upload. Progress changes can be watched through a plain event or through a
 * WeakEventHandler from IWeakEventHandlerSource. Because it also extends IMelvimexViolationBase, a
 * file can be handled wherever that base type is expected.
 */
using System;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models
{
    public interface IMelvimexFile : IMelvimexViolationBase, IWeakEventHandlerSource<UploadProgressEventArgs>
    {
        bool AllowUnsecured { get; }

        bool CanRetry { get; }

        IMelvimexFileIdentifier Identifier { get; }

        bool IsAttachedViaMelvimex { get; }

        bool IsEmbedded { get; set; }

        bool IsInline { get; set; }

        bool IsSaved { get; set; }

        string OnServerID { get; set; }

        WeakEventHandler<UploadProgressEventArgs> OnUploadProgressChangedWeak { get; set; }

        bool Removable { get; set; }

        bool Secured { get; }

        /// <summary>
        /// Size is a long byte-style count, and SizeInMb below is a separate read-only double.
        /// </summary>
        long Size { get; set; }

        double SizeInMb { get; }

        EFileStatus Status { get; }

        double UploadProgress { get; }

        bool IsUploaded { get; }

        double UpLoadSpeed { get; }

        string Path { get; }

        string FileType { get; }

        event EventHandler<UploadProgressEventArgs> OnUploadProgressChanged;

        void Delete();

        void MarkForDeletion();
            
        void OpenFile();

        void RemoveFromMessage();

        /// <summary>
        /// filePath is optional and defaults to null.
        /// </summary>
        void RestartUploading(string filePath = null);
    }
}
