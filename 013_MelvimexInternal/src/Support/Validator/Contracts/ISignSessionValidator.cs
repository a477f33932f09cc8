using System;

namespace Melvimex.Internal.Support.Validator.Contracts
{
  /// <summary>
  /// Each message id may end its signing session once; later calls for the same id return false.
  /// </summary>
  public interface ISignSessionValidator
  {
    /// <summary>
    /// Evaluates if it is the first time that the signing session ends.
    /// </summary>
    /// <returns>False if the session was already ended.</returns>
    bool EvaluateEndingSession(Guid melvimexMessageId);
  }
}
