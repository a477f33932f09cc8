using System;
using System.CodeDom.Compiler;

namespace Microsoft.CodeAnalysis
{
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [GeneratedCode("PolySharp", "1.14.1.0")]
    internal sealed class EmbeddedAttribute : global::System.Attribute
    {
    }
}
