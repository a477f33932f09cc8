/*
 * Tracks decrypting a received message's files with counters for attached and total files and a
 * cancel flag. Decrypted files wait in a BlockingCollection until they are added to the normal
 * mail. Separate methods start cancelling, cancel, and decrypt manually.
 */
using System.Collections.Concurrent;

using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexIncomingMessageDecryption : IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
  {
    int AttachedFiles { get; set; }
    bool CancelledDecryption { get; set; }
    int TotalFilesToAdd { get; set; }

    // Calculated Properties
    bool AllFilesAreAttached { get; }

    BlockingCollection<MelvimexIncomingFile> DecryptedFilesToAddToNormalMail { get; set; }

    void StartCancellingDecryptionProcess();
    void IncrementAttachedFilesCount();
    void CancelDecryptionProcess();
    void DecryptFilesManually();
  }
}
