/*
 * Internal contract that turns a HashableValue into a hash string.
 */
using System.Diagnostics.CodeAnalysis;
using Melvimex.Messages;

namespace Melvimex.Security;

internal interface IHashValueProvider
{
    /// <summary>
    /// The attribute tells nullable analysis that a non-null hashableValue yields a non-null
    /// result.
    /// </summary>
    [return: NotNullIfNotNull(nameof(hashableValue))]
    string? GetHashValue(HashableValue hashableValue);
}
