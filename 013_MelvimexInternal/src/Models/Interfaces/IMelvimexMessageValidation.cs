/*
 * Adds three read-only result lists to Validation.IMelvimexMessageValidation: human-error
 * detection, security compliance and untriggered validations. It also carries validation-state
 * flags and methods to cancel, clear, invalidate and revalidate the envelope. Envelope
 * revalidation exists both synchronously and as a Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Melvimex.Common.Model.Contracts;
using Melvimex.Communication.Api.Models;
using Melvimex.Validation;

namespace Melvimex.Internal.Models.Interfaces
{
  /// <summary>
  /// Extends the Validation.IMelvimexMessageValidation of the same name; the short name resolves to
  /// this namespace first.
  /// </summary>
  public interface IMelvimexMessageValidation : IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged, Validation.IMelvimexMessageValidation
  {
    IReadOnlyList<Violation> HumanErrorDetectionResults { get; }
    bool IsValidatedAsCorrectMessageContent { get; }
    bool IsValidated { get; set; }
    bool NoValidation { get; }
    IReadOnlyList<Violation> SecurityComplianceResults { get; }
    IReadOnlyList<Violation> UntriggeredValidationResults { get; }
    bool ValidatedLastBody { get; set; }
    bool ValidationError { get; }

    void CancelValidation();
    void Clear();
    void RevalidateEnvelope();
    void EnableDelayBeforeNextValidation();
    /// <summary>
    /// CancellationToken is written with its full System.Threading name because that namespace is
    /// not imported in this file.
    /// </summary>
    Task RevalidateEnvelopeAsync(System.Threading.CancellationToken token);
    void InvalidateEnvelope();
  }
}
