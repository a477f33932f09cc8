/*
 * Exception that carries only a message, with no inner exception.
 */
using System;

namespace Melvimex.Core.DependencyInjection.Exception
{
    public class TypeResolutionException : System.Exception
    {
        public TypeResolutionException(string message) : base(message)
        {
        }
    }
}
