using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Marks a type as embedded in this assembly.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute { }
}
