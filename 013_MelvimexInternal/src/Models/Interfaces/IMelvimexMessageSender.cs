/*
 * Splits a draft's send workflow into separate asynchronous checks for uploads, security settings,
 * confirmation, file warnings, validation and violations. Each check takes a CancellationToken and
 * returns bool?. Sending then goes to Melvimex or through mail submission, and flags record user
 * cancellation, skipped checks and changes made during send.
 */
using System.Threading;
using System.Threading.Tasks;

using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexMessageSender : IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
  {
    bool ChangedDuringSend { get; set; }

    /// <summary>
    /// Each check returns bool?, so a caller testing result == true treats null like false unless
    /// it checks for null first.
    /// </summary>
    Task<bool?> CheckFileUploadsAsync(CancellationToken cancelToken);
    Task<bool?> CheckSecuritySettings(CancellationToken cancelToken);
    Task<bool?> CheckSendConfirmation(CancellationToken cancelToken);
    Task<bool?> CheckUserFileWarnings(CancellationToken cancelToken);
    Task<bool?> CheckValidation(CancellationToken cancelToken);
    Task<bool?> CheckViolations(CancellationToken cancelToken);
    void LogSentWithoutMelvimex();

    Task<IMelvimexMetadata> GetMetadataForMailSubmissionAsync(CancellationToken cancelToken);
    bool CheckIfNormailMailHasIssues();
    Task<bool?> SendToMelvimex(CancellationToken cancelToken, bool waitForChanges = true);
    Task<bool?> CheckIfAllowedToSendWithoutMelvimex(CancellationToken cancelToken);
    Task<bool?> SendWithMailSubmission(CancellationToken cancelToken, bool waitForChanges = true);
    bool CanceledByUser { get; set; }
    void ResetSendingWorkflowProperties();
    bool SendWithoutChecksClicked { get; set; }
  }
}
