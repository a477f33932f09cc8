/*
 * Tracks decryption state for an incoming message: a queue of decrypted files to attach, attach
 * counters, and cancel or manual-start flags. Cancellation is signalled by a background loop that
 * repeats a notification until the cancelled flag is set.
 */
using System.Collections.Concurrent;
using System.Threading;
using Melvimex.Common.Model;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Models
{
  public class MelvimexIncomingMessageDecryption : MelvimexBase, IMelvimexIncomingMessageDecryption
  {
    public BlockingCollection<MelvimexIncomingFile> DecryptedFilesToAddToNormalMail { get; set; } =
      new BlockingCollection<MelvimexIncomingFile>();

    public int AttachedFiles { get; set; }

    /// <summary>
    /// True while both counts are zero, before any totals are set.
    /// </summary>
    public bool AllFilesAreAttached => AttachedFiles == TotalFilesToAdd;

    public bool CancelledDecryption { get; set; }

    public bool StartDecryptionManually { get; set; }

    public int TotalFilesToAdd { get; set; }

    public void CancelDecryptionProcess()
    {
      // Swaps in a new empty collection instead of draining, so queued files are dropped from this
      // property.
      DecryptedFilesToAddToNormalMail = new BlockingCollection<MelvimexIncomingFile>();
      CancelledDecryption = true;
    }

    public void DecryptFilesManually()
    {
      // Resetting the flag lets a later StartCancellingDecryptionProcess loop again.
      CancelledDecryption = false;
      StartDecryptionManually = true;
    }

    public void StartCancellingDecryptionProcess()
    {
      _melvimexTaskScheduler.StartTask(TryToCancelDecryption);
    }

    public void IncrementAttachedFilesCount()
    {
      AttachedFiles++;
      OnPropertyChanged(EPropertyChanged.MelvimexMessageIncomingMessageDecryptionAttachedFilesChanged);
    }

    private void TryToCancelDecryption()
    {
      // Raises the cancel notification every two seconds until CancelDecryptionProcess sets the
      // flag.
      while (!CancelledDecryption)
      {
        Thread.Sleep(2000);
        OnPropertyChanged(EPropertyChanged.MelvimexMessageCancelDecryptionProcess);
      }
    }
  }
}
