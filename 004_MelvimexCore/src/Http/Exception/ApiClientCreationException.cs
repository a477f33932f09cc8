/*
 * Signals that an ApiClient could not be created, with a fixed message and an optional wrapped
 * cause.
 */
using System;
using System.ComponentModel;
using Melvimex.Communication.Api;

namespace Melvimex.Core.Http.Exception;

[Localizable(false)]
public class ApiClientCreationException : System.Exception
{
  public ApiClientCreationException(System.Exception? innerException = null) : base("Failed to create an instance of ApiClient.", innerException)
  {
  }
}
