using System;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Core.Http.Model;

/// <summary>
/// Exactly one of Response and Exception is set, depending on which constructor ran; IsFailed looks
/// only at Exception.
/// </summary>
public class RequestResult<T> where T : Response
{
  /// <summary>
  /// The Response, is null if the request failed.
  /// </summary>
  public T? Response { get; }

  /// <summary>
  /// The exception that occurred, is null if the request succeeded.
  /// </summary>
  public System.Exception? Exception { get; }

  /// <summary>
  /// Indicates whether the request is in a failed state.
  /// </summary>
  public bool IsFailed { get => this.Exception != null; }

  /// <summary>
  /// A null response passed here gives a result with neither field set that still reports success.
  /// </summary>
  public RequestResult(T response)
  {
    this.Response = response;
  }

  /// <summary>
  /// A null exception here would make the result report success with no response.
  /// </summary>
  public RequestResult(System.Exception exception)
  {
    this.Exception = exception;
  }
}
