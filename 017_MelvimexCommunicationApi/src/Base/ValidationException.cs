using System;

namespace Melvimex.Communication.Api.Base
{
    /// <summary>
    /// Raised when a request or response body does not pass its validators.
    /// </summary>
    public class ValidationException : Exception
    {
    }
}
