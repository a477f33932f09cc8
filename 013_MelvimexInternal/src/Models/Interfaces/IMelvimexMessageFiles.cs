/*
 * Holds a draft's attachments as an editable Files list, with read-only views of embedded ids,
 * files on the server and server ids. Files are added by path, loader, folder or from a received
 * message, and can be removed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexMessageFiles : IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
  {
    IEnumerable<IMelvimexFileIdentifier> EmbeddedFiles { get; }
    IList<IMelvimexFile> Files { get; }
    IEnumerable<IMelvimexFile> FilesOnServer { get; }
    IEnumerable<string> ServerIds { get; }

    void AddAsEmbedded(IMelvimexFileIdentifier fileId, bool isNonRemovable = false);
    IEnumerable<IMelvimexFile> AddFilesByPath(IEnumerable<string> paths, bool isAttachedViaMelvimex = false, bool isInline = false);
    /// <summary>
    /// This overload is chosen when only a path is given. Passing an IMelvimexFileIdentifier first
    /// selects the overload below, which adds skipUpdate but has no isInline.
    /// </summary>
    IMelvimexFile AddFileByPath(string path, bool isAttachedViaMelvimex = false, bool isInline = false, string mimeType = null);
    /// <summary>
    /// Takes a Task&lt;string&gt; instead of a path, so the caller hands over pending work rather
    /// than a ready path.
    /// </summary>
    IMelvimexFile AddFileByLoader(IMelvimexFileIdentifier fileIdentifier, Task<string> fileLoader, bool skipUpdate = false, bool isAttachedViaMelvimex = false);
    /// <summary>
    /// A received file that is already on the server, added to the draft (a forward) without uploading it again.
    /// </summary>
    IMelvimexFile AddFileFromIncoming(IMelvimexIncomingFile incomingFile);
    IMelvimexFile AddFileByPath(IMelvimexFileIdentifier fileIdentifier, string filePath, bool skipUpdate = false, bool isAttachedViaMelvimex = false, string mimeType = null);
    IMelvimexFile AddFolder(IEnumerable<string> paths);
    void RemoveAllSilent();
    void RemoveFiles(IMelvimexFileIdentifier fileIdentifier, bool shouldTriggerMelvimexModelChanged = true);
    /// <summary>
    /// Shares its name with the identifier overload but returns an int. It has no flag to suppress
    /// the model-changed notification.
    /// </summary>
    int RemoveFiles(string name);
    void ResetEmbeddedFiles();
  }
}
